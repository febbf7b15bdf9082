/// <summary>
/// Lists three area values, numbered from zero in declared order.
/// </summary>
public enum QuaternionArea { FRG, DDR, Underground }
