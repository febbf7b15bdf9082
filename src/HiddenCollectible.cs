/// <summary>
/// Enumerates eleven hidden collectible items, numbered from zero in declared order.
/// </summary>
public enum HiddenCollectible {
    VHSTape, DrinkingBird, ComputerChip, PortraitOfBolsco, ShrinkSerumVial,
    Slavda, Mycop, LeninStatue, Snowglobe, LaserPointer, DiscoBall
}
