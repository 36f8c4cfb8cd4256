/*
 * This is the base for hoverable scene objects: it caches their Outline and the scene's
 * AudioManager in Awake. Subclasses extend SetupProperties and override cell and isGrabbable.
 */
using Outlines;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// The attribute makes Unity add an Outline, so the GetComponent lookup in SetupProperties
    /// finds one.
    /// </summary>
    [RequireComponent(typeof(Outline))]
    public class HoverEntity : MonoBehaviour, IDepotHoverEntity
    {
        public GameObject hoverGameObject => gameObject;
        public Transform hoverTransform => transform;
        public Outline outline { get; private set; }
        public AudioManager audioManager { get; private set; }

        public virtual Cell cell { get; }
        public virtual bool isGrabbable => false;

        protected virtual void Awake()
        {
            SetupProperties();
        }

        public virtual void SetupProperties()
        {
            outline = GetComponent<Outline>();
            
            audioManager = FindObjectOfType<AudioManager>();
        }
    }
}
