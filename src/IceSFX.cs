/*
 * Plays an ice effect: when cast, it shows its children, moves the "Sfx_IceEffect" particle to a
 * given height and plays it; when finished, it hides them again.
 */
using UnityEngine;
using System.Collections;

public class IceSFX : SFXBase
{
    private GameObject _particle;
    private GameObject _feetIce;

    private void Start()
    {
        // Children are hidden at start, so nothing shows until Cast is called.
        BuildObjReference();
        InactiveAllChildren();
    }

    public void BuildObjReference()
    {
        _particle = transform.FindChild("Sfx_IceEffect").gameObject;
        _feetIce = transform.FindChild("Ice_Feet").gameObject;
    }

    public override void Cast(Hashtable paramTable)
    {
        // The children must be active before the particle system can play.
        ActiveAllChildren();

        //- Move particle position
        float yPos = (float)paramTable["Y"];
        Debug.Log("Cast ice: " + yPos);
        _particle.transform.position = new Vector3(_particle.transform.position.x, 
                                                   yPos, 
                                                   _particle.transform.position.z);
        //- Begin this effect
        _particle.GetComponent<ParticleSystem>().Play();
        
    }

    public override void Finish()
    {
        InactiveAllChildren();
    }
}
