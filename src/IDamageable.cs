/// <summary>
/// Contract for anything that can receive damage, given as a float amount to TakeDamage.
/// </summary>
public interface IDamageable
{
    void TakeDamage(float amount);
}
