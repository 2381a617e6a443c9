/*
 * Loads a body prefab from Resources as a child of this object, finds its animator, body sprite
 * and head and tail anchors, and drives the animator through bool parameters named after the enum
 * values. FixedUpdate watches the base layer's current state hash. When it changes, it reports the
 * state that was left through onAnimationEnd, mapping the hash back to an enum value with the
 * dictionary built in Awake. Set must run before SetAnimationState or BoostOneShot, since both use
 * the animator it finds. Clear destroys the children and drops those references.
 */
using UnityEngine;
using System.Collections.Generic;


public class AnimatedBodyController : MonoBehaviour 
{
	public const string PREFAB_PATH 			= "Art/BodySet/";
	public const string BODY_STRETCH_STATE_NAME = "Base Layer.Body_stretch";
    public const string BODY_GROWING_STATE_NAME_PREFIX = "Base Layer.Body_00_Empty_Growing_";
    public const string BODY_BIRTH_STATE_NAME = "Base Layer.Body_00_Empty_Birth";
    public const string BODY_DISCOVER_STATE_NAME = "Base Layer.Body_00_Empty_Discover";
    public const string BODY_DISCOVER_BAD_STATE_NAME = "Base Layer.Body_00_Empty_DiscoverBad";
    public const string BODY_NORMAL_STATE_NAME = "Base Layer.Body_00_Empty_Normal";
    public const string BODY_UNDERGROUND_STATE_NAME = "Base Layer.Anim_Body_Underground";

	/// <summary>
	/// Member order matters: SetAnimationState clears every value from 0 up to NONE by its ToString
	/// name. NONE must stay last, and each member before it must match an animator bool parameter.
	/// </summary>
	public enum EBodyAnimationState
	{
        growing1,growing2,growing3,   // growing animiation
        birth,
        stretch,
        discover,
        discover_bad,
        normal,
        underground,
		NONE,
	}

    /// <summary>
    /// Records the last state requested through SetAnimationState, not the state the animator is
    /// actually playing.
    /// </summary>
    public EBodyAnimationState currentState = EBodyAnimationState.NONE;

	/// <summary>
	/// Receives the state that was playing before a change, or NONE when no state had been recorded
	/// yet.
	/// </summary>
	public delegate void OnAnimationEnd (EBodyAnimationState endState);
	public OnAnimationEnd onAnimationEnd;

	public SpriteRenderer sprite;

    private GameObject 						_animatedObj;
	public Animator 						_animator;

	// 꼬리와 머리 돌기 장착용 앵커
	public Transform	tailDock;
	public Transform 	headDock;
	
	/// <summary>
	/// Keys are Animator.StringToHash values of the layer-qualified state names, the form compared
	/// against nameHash in FixedUpdate.
	/// </summary>
	private Dictionary<int, EBodyAnimationState>	_hashToStateDict;
	/// <summary>
	/// Starts at 0, so the first observed state change reports NONE.
	/// </summary>
	private int										_lastFrameAnimNameHash;

    private SpriteRenderer[] _renderArray;
    private int _currentOrder;

	
	void Awake()
	{
		BuildAnimHashDict();
	}
	
	private void BuildAnimHashDict()
	{
        _hashToStateDict = new Dictionary<int,EBodyAnimationState> ();
        _hashToStateDict[Animator.StringToHash(BODY_STRETCH_STATE_NAME)] = EBodyAnimationState.stretch;
        _hashToStateDict[Animator.StringToHash(BODY_GROWING_STATE_NAME_PREFIX + "1")] = EBodyAnimationState.growing1;
        _hashToStateDict[Animator.StringToHash(BODY_GROWING_STATE_NAME_PREFIX + "2")] = EBodyAnimationState.growing2;
        _hashToStateDict[Animator.StringToHash(BODY_GROWING_STATE_NAME_PREFIX + "3")] = EBodyAnimationState.growing3;
        _hashToStateDict[Animator.StringToHash(BODY_BIRTH_STATE_NAME)] = EBodyAnimationState.birth;
        _hashToStateDict[Animator.StringToHash(BODY_DISCOVER_STATE_NAME)] = EBodyAnimationState.discover;
        _hashToStateDict[Animator.StringToHash(BODY_DISCOVER_BAD_STATE_NAME)] = EBodyAnimationState.discover_bad;
        _hashToStateDict[Animator.StringToHash(BODY_NORMAL_STATE_NAME)] = EBodyAnimationState.normal;
        _hashToStateDict[Animator.StringToHash(BODY_UNDERGROUND_STATE_NAME)] = EBodyAnimationState.underground;
	}
	
	/// <summary>
	/// Polls at the fixed timestep and does nothing while the animator is missing or disabled, so
	/// state changes are only detected while an animator is enabled.
	/// </summary>
	void FixedUpdate()
	{
        if (_animator == null || !_animator.enabled)
			return;
		
		AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
		// 현제 재생 중인 애니메이션이 달라졌을 경우.
		if (info.nameHash != _lastFrameAnimNameHash)
		{
			if (onAnimationEnd != null)
			{
				// Only states listed in the dictionary produce a callback; other hashes are logged
				// as errors and reported to no one.
				if (_hashToStateDict.ContainsKey(_lastFrameAnimNameHash))
				{
					Debug.Log("NormalEnd");
					onAnimationEnd(_hashToStateDict[_lastFrameAnimNameHash]);
				}
				else if (_lastFrameAnimNameHash == 0)
				{
					onAnimationEnd(EBodyAnimationState.NONE);
				}
				else
				{
					Debug.LogError("Unknown hash: " + _lastFrameAnimNameHash);
				}
			}
			
			// Updated whether or not a listener is attached, so tracking stays correct when a
			// listener subscribes later.
			this._lastFrameAnimNameHash = _animator.GetCurrentAnimatorStateInfo(0).nameHash;
		}
	}
	
	/// <summary>
	/// Clear runs first so only one body instance is ever a child of this object.
	/// </summary>
	public void Set(string prefabName)
    {
        Clear();

        GameObject obj = Instantiate(Resources.Load(PREFAB_PATH + prefabName)) as GameObject;
        // Assigning transform.parent keeps world scale and recomputes local scale, so the prefab's
        // own local scale is saved here and restored after reparenting.
        Vector3 scale = obj.transform.localScale;

        obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = scale;

        obj.layer = gameObject.layer;
        // Applies the layer to the whole instance so every child renders under the same camera
        // culling as this object.
        NGUITools.SetChildLayer(obj.transform, gameObject.layer);

        _animatedObj = obj;

        // The prefab must contain RootAnimator, and under RootAnimator/RootScale the children
        // Body, Tail and Head; a missing child makes the chained call throw. The new animator
        // starts disabled through the NONE state.
        _animator = _animatedObj.transform.FindChild("RootAnimator").gameObject.GetComponent<Animator>();
		SetAnimationState(EBodyAnimationState.NONE);

		sprite = _animatedObj.transform.FindChild("RootAnimator").FindChild("RootScale").FindChild("Body").gameObject.GetComponent<SpriteRenderer>();
		tailDock = _animatedObj.transform.FindChild("RootAnimator").FindChild("RootScale").FindChild("Tail");
		headDock = _animatedObj.transform.FindChild("RootAnimator").FindChild("RootScale").FindChild("Head");
		
		// Particle layer 분리
		ParticleSystem particle = obj.GetComponentInChildren<ParticleSystem>();
		// Only the first ParticleSystem found in the instance, if any, gets a
		// ParticleLayerChanger, given the values World and 1000 before its Reset call.
		if (particle != null)
		{
			ParticleLayerChanger layerChanger 	= particle.gameObject.AddComponent<ParticleLayerChanger>();
			layerChanger.particleLayer 			= "World";
			layerChanger.particleOrder 			= 1000;
			layerChanger.Reset();
		}
	}

    public void SetDrawingOrder(int order)
    {
        _currentOrder = order;

        // Includes inactive children, so renderers that are hidden now also get the new sorting
        // order.
        _renderArray = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < _renderArray.Length; i++)
        {
            // Each renderer is enabled only while its order is set, and its original enabled flag
            // is then restored, so visibility is unchanged.
            bool isEnable = _renderArray[i].enabled;
            _renderArray[i].enabled = true;
            _renderArray[i].sortingOrder = order;
            _renderArray[i].enabled = isEnable;
        }
    }

	public void BuildObjReference()
	{
		
	}

	public void Clear()
	{
        // Walks backwards because DestroyImmediate removes each child at once and shifts the
        // indices of the remaining ones.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        _animator = null;
        _renderArray = null;
	}

	public void SetAnimationState(EBodyAnimationState state)
	{
		if (_animator == null)
		{
			Debug.LogError("Animator not assigned!");
			return;
		}
        currentState = state;
		// NONE stops the animator and resets its transform scale to one, clearing any scale an
		// animation left behind.
		if (state == EBodyAnimationState.NONE)
		{
			_animator.enabled = false;
			_animator.transform.localScale = Vector3.one;
		}
		else
		{
			_animator.enabled = true;
            _animator.SetBool(state.ToString(), true);

            // This loop also clears growing1 and growing2, so the switch below must come after it.
            // For example, growing3 ends with growing1, growing2 and growing3 true and all other
            // bools false.
            for (int i = 0; i < (int)EBodyAnimationState.NONE; i++)
            {
                if (i != (int)state)
                {
                    _animator.SetBool(((EBodyAnimationState)i).ToString(), false);
                }
            }

            // 성장 중 3일 경우 1,2도 세팅해줘야 한다
            switch (state)
            { 
                case EBodyAnimationState.growing2:
                    _animator.SetBool(EBodyAnimationState.growing1.ToString(), true);
                    break;
                case EBodyAnimationState.growing3:
                    _animator.SetBool(EBodyAnimationState.growing2.ToString(), true);
                    _animator.SetBool(EBodyAnimationState.growing1.ToString(), true);
                    break;
                default:
                    break;
            }
		}
	}

    private const float BOOST_ANIM_SPEED = 10f;
    private const float BOOST_ANIM_DURATION = 0.3f;

    /// <summary>
    /// At ten times speed for 0.3 seconds of Invoke time, the animation advances about 3 seconds.
    /// StopBoost always restores speed 1, whatever the speed was before.
    /// </summary>
    public void BoostOneShot()
    {
        _animator.speed = BOOST_ANIM_SPEED;		
        Invoke("StopBoost", BOOST_ANIM_DURATION);
    }
    public void StopBoost()
    {
        _animator.speed = 1f;
    }
}
