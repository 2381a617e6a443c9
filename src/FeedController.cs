/*
 * Spawns flying food pieces between marker children of a "FlyBound" child and routes them when
 * eaten. Start must run DetectResolution, BuildObjReference and SetYBound in that order, because
 * SetYBound reads the bound root that BuildObjReference finds. GenerateFly takes an object from
 * FoodPoolController, writes its path into the caller's FeedData.moveParam and starts it. A
 * finished flight returns the object to the pool through OnFlyComplete. OnFeedEaten hides the food
 * and passes it to FoodFunctionController or BodyController.
 */
using UnityEngine;

public class FeedController : MonoBehaviour {
	public string FLY_PREFAB_PATH = "Food/Prefab/";
    public string DEFAULT_FOOD_TYPE = "Fly";
	private static FeedController _instance;
	public const float FLY_OVER_OFFSET  = 100f;

	/// <summary>
	/// Holds the first FeedController to run Awake; later instances leave it unchanged.
	/// </summary>
	public static FeedController Instance {
		get {
			return _instance;
		}
	}

	private float _leftX = 0;
	private float _rightX = 0;
	private float _minY = 0;
	private float _maxY = 0;
	private float _minX = 0;
	private float _maxX = 0;

	private Transform _flyBoundRoot = null;


	private void BuildObjReference(){
		_flyBoundRoot = transform.FindChild("FlyBound");
	}


	private void Awake()
	{
		if(_instance == null)
			_instance = this;
	}

	private void DetectResolution()
	{
		UIRoot mRoot = NGUITools.FindInParents<UIRoot>(transform);
		// Scales the screen width to the NGUI root's fixed height: a 1920x1080 screen with
		// activeHeight 720 gives 1920*720/1080 = 1280.
		float width = Screen.width * ((float)mRoot.activeHeight / (float)Screen.height);
		Debug.Log("Screen resolution: " + width + "*" + mRoot.activeHeight);
		
		actualResolution.x = width;
		actualResolution.y = mRoot.activeHeight;
		
		// The screen is centred on zero, so 1280 wide gives _leftX -640 and _rightX 640.
		_leftX = -width/2;
		_rightX = width/2;
		
	}


	// Use this for initialization
	void Start () 
	{
		DetectResolution();
		BuildObjReference();
		SetYBound();
	}

	public Vector2 actualResolution;

	/// <summary>
	/// Needs _flyBoundRoot set, and needs MinY, MaxY, MinX and MaxX children under it.
	/// </summary>
	private void SetYBound(){
		_minY = _flyBoundRoot.FindChild("MinY").localPosition.y;
		_maxY = _flyBoundRoot.FindChild("MaxY").localPosition.y;

		_minX = _flyBoundRoot.FindChild("MinX").localPosition.x;
		_maxX = _flyBoundRoot.FindChild("MaxX").localPosition.x;

	}


	public bool GenerateFly(FeedData data){
		return GenerateFly(data, -1);
	}

	/// <summary>
	/// A fixedY above zero is a fraction of the band from _minY to _maxY. Zero or less, including
	/// the -1 from the one-argument overload, picks a random height.
	/// </summary>
	public bool GenerateFly(FeedData data, float fixedY)
	{
		GameObject flyObj = FoodPoolController.Instance.GetPrefabFly( data );
		if(flyObj == null)
		{
			Debug.LogError("Generate fly failed! ");
			return false;
		}

		flyObj.name = data.img;

        FoodFly newFly = flyObj.GetComponent<FoodFly>();
        if( newFly == null){
            newFly = flyObj.AddComponent<FoodFly>();       
        }

		if(newFly.isFlying){
			Debug.LogError("Error: try to re-assigned a path to a flying food");
		}



		data.moveParam.StartX = _minX;
		data.moveParam.EndX = _maxX;


		float tMinY, tMaxY;

		// With _minY -200, _maxY 200, MinYRatio 0.25 and MaxYRatio 0.75, the band is -200+400*0.25
		// = -100 to -200+400*0.75 = 100. A negative ratio leaves that edge at the bound.
		if(fixedY <= 0){
			tMinY = _minY;
			tMaxY = _maxY;

			if(data.moveParam.MinYRatio >= 0){
				tMinY += (_maxY - _minY) * data.moveParam.MinYRatio;
			}

			if(data.moveParam.MaxYRatio >= 0){
				tMaxY = _minY + (_maxY - _minY) * data.moveParam.MaxYRatio;
			}
			else{
				tMaxY = _maxY;
			}

			// Setting EndY equal to StartY keeps every flight level.
			data.moveParam.StartY = Random.Range(tMinY, tMaxY);
			data.moveParam.EndY = data.moveParam.StartY;

		}else{
			// fixedY 0.5 with bounds -200 and 200 gives a height of 0.
			data.moveParam.StartY = _minY + fixedY * (_maxY - _minY);
			data.moveParam.EndY = data.moveParam.StartY;
		}
		

		float Scale = Random.Range(data.SizeMin,data.SizeMax);

		newFly.GetComponent<FoodFly>().onFlyComplete = OnFlyComplete;
        newFly.GetComponent<FoodFly>().feedData = data;
		newFly.GetComponent<FoodFly>().StartFlying(data.moveParam);
		newFly.transform.localScale = Vector3.one * Scale;

		return true;

	}

	/// <summary>
	/// Assigned as each flight's onFlyComplete callback, so finished food goes back to the pool.
	/// </summary>
	public void OnFlyComplete(GameObject fly)
	{
		FoodPoolController.Instance.PutBackFly(fly);
	}

	public void OnFeedEaten(GameObject fly)
	{
		// hide the fly before move to pool
		// so we'll have enough for generate new one.
		fly.transform.localScale = Vector3.zero;

        FoodFly eFly = fly.GetComponent<FoodFly>();

        // A non-empty function that does not start with "/" goes to FoodFunctionController.
        // Otherwise the food is fed to BodyController.
        if (!string.IsNullOrEmpty(eFly.feedData.function) && !eFly.feedData.function.StartsWith("/"))
        {
            FoodFunctionController.Instance.EatFunctionFood(eFly);
        }
        else
        {
            BodyController.Instance.OnFeedEaten(fly.GetComponent<FoodFly>());
        }
	}
}
