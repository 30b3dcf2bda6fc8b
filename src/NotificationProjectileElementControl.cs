/*
 * Fills one row with a stored projectile's icon, level and amount. The icon sprite comes from a
 * BaseProjectileData built from the projectile's id and level plus the current credentials id.
 */
using UnityEngine;



public class NotificationProjectileElementControl : MonoBehaviour {
	
	public tk2dSprite projectileIco;
	public TextFieldExtension projectileLevel;
	public TextFieldExtension projectileNumber;
	
	
	public void SetProjectile(PlayerJSONProfile.CastleData.AmmoStoredData projectile)
	{
		ProjectileManager.BaseProjectileData projectileData = new ProjectileManager.BaseProjectileData(projectile.projectileId, 1,projectile.projectileLevel,Singleton.DataManager.Credentials.Id);
		
		projectileIco.SetSprite(projectileData.SpriteId);
		
		projectileLevel.SetTextOnLabel(projectile.projectileLevel.ToString(),true,false);
		projectileNumber.SetTextOnLabel(projectile.projectileAmount.ToString(),true,false);

	}
	
}
