/*
 * Decides how a decoration reacts to a hit. Mobile decor flies out with probability
 * FlyOutProbability through its FlyingOutBehaviour and is destroyed when the flight completes; any
 * other outcome spawns a puff and destroys the decor at once.
 */
using UnityEngine;

public class DecorControl : MonoBehaviour
{
   public bool IsActivated;
   public bool IsImmobile;
   public float FlyOutProbability = 0.6f;

   public void ApplyDamageAndForce(float damage, Vector2 forceVector)
   {
       // Activated decor is already flying out and ignores further hits.
       if (IsActivated)
           return;
   
       if (!IsImmobile && MathUtils.Random.Range(0.0f, 1.0f) < FlyOutProbability)
       {
           FlyingOutBehaviour flyController = gameObject.GetComponent<FlyingOutBehaviour>();
           if (flyController != null)
           {
               IsActivated = true;
               flyController.OnFlyComplete += ObjectFlyOutComplete;
               flyController.FlyOut();
           }
           else
           {
               // Without FlyingOutBehaviour the decor stays in place and unactivated, so a later
               // hit can roll again.
               DebugUtils.LogWarning("FlyingOutBehaviour not found!");
           }
       }
       else
       {
           Singleton.ParticleManager.SpawnParticleControl("Puff_03", this.transform.position, 0 ,1.0f, true);
           DestroyObject(gameObject);
       }
   }

   private void ObjectFlyOutComplete(GameObject go)
   {
       DestroyObject(gameObject);
   }
}
