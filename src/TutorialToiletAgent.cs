/*
 * Tutorial agent that shrinks when hit by the shrink ray or when testShrink is ticked. It plays a
 * shrink effect, spawns its shrunken copy at a fixed world position, then destroys itself.
 */
using UnityEngine;

public class TutorialToiletAgent : MonoBehaviour, IShrinkable
{
   [Header("Test/Debug")]
   public bool testShrink;
   [System.NonSerialized]
   public HeadLookAtIK headLookAtIK;
   [System.NonSerialized]
   public FaceManager faceManager;
    
   [SerializeField] private ShrinkEffect shrinkEffect;
   [SerializeField] private TutorialToiletAgentShrunken tutorialToiletAgentShrunken;
   
   private void Awake()
   {
      headLookAtIK = GetComponent<HeadLookAtIK>();
      faceManager = GetComponent<FaceManager>();
   }

   void Update()
   {
      if (testShrink)
      {
         OnWasHitWithShrinkRay();
         // Cleared so one tick of the flag shrinks only once; Unity destroys the object at frame
         // end, so this line still runs.
         testShrink = false;
      }
   }

   public void OnWasHitWithShrinkRay()
   {
      ShrinkEffect newShrinkEffect = Instantiate(shrinkEffect, transform.position, transform.rotation);
      newShrinkEffect.Shrink();

      Instantiate(tutorialToiletAgentShrunken, new Vector3(-1.357f, 0.768f, 2.563f), transform.rotation);
      
      Destroy(gameObject);
   }
}
