/// <summary>
/// Defence mortar shell: it flies to the catapult, damages it and destroys itself as a cannonball
/// does.
/// </summary>
public class MortarProjectile : CannonballProjectile
{
}
