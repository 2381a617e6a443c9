/*
 * Builds and maintains a vertical column of ground tiles under this object, each a copy of one
 * prefab whose sprite is swapped for a soil image, stacked downward so each tile sits below the
 * previous one by that tile's widget height. Level data, an environment's five soil layers or
 * length purchases decide how many tiles are added, two per body length unit, with a Soil
 * component on the first of each pair. Each added tile grows CameraBound's height, and the stone
 * is moved below the new bottom. Every second tile's cut line is labelled with its depth and moved
 * under CutlineRoot, where SetKnifeVisible later finds it by name. Friends' pictures go into dock
 * slots on the tile whose name equals the friend's score, so tiles must be built and named before
 * friends are shown; Awake sets the instance and baseline height, and Initialize builds the first
 * ground through SetGround.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using GalnoVik;
using GalnoVik.Login;

using Socializations;

public class GroundController : MonoBehaviour
{
    /// <summary>
    /// CameraBound's height as set in the scene, read in Awake; SetGround restores it before
    /// rebuilding so the heights added per tile do not pile up across rebuilds.
    /// </summary>
    int _cameraBoundHeight;

    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    private static GroundController _instance;

    public UIWidget CameraBound;

    /// <summary>
    /// Parent that collects every tile's cut line panel once SetCutLine detaches it, so cut lines
    /// are looked up and destroyed here rather than under their tiles.
    /// </summary>
    public GameObject CutlineRoot;

#region ### Services

    [SerializeField]
    FacebookHelper facebookHelper;

    [SerializeField]
    LoginManager loginManager;

    [SerializeField]
    AnalyticManager analyticManager;
#endregion

    UIRoot _root;

    /// <summary>
    /// Found as the child "SoilCap" in Initialize; PutStone keeps it STONE_Y_OFFSET units below the
    /// bottom tile, in the same local space as the tiles since both are children of this transform.
    /// </summary>
    public Transform Stone;

#region Social

    [SerializeField] GalnoVik.GameData gameData;

    [SerializeField] UIButton facebookButton;

    [SerializeField] GameObject baestIndicator;

    [SerializeField] GameObject slide;

#endregion
    
    #region Member variable
    private float STONE_Y_OFFSET = 200;

    private string GROUND_ELEMENT_PATH = "Ground/";
    private string GROUND_PREFAB_PATH = "Ground/Prefab/";
    private string DEFAULT_GROUND_PREFAB = "GroundBase";
    private string UNKNOWN_GROUND_IMAGE_NAME = "Stage1SoilTilt_1";

    /// <summary>
    /// Tiles added per body length unit; only the first of each pair gets a Soil, which is why soil
    /// lookups map a length index n to tile index 2n+1.
    /// </summary>
    private int BODY_TO_GROUND_UNIT_RATIO = 2;

    /// <summary>
    /// Tiles in order from top to bottom; each is named after its 1-based position in this list
    /// when it was added, which SetFacebookFriend and the cut line names rely on.
    /// </summary>
    public List<GameObject> _groundObjList = new List<GameObject>();
    #endregion

    /// <summary>
    /// Also the number of "FBFriendDock" slots searched on each tile, numbered from 1.
    /// </summary>
    public static readonly int MAX_FACEBOOK_FRIEND = 5;

    /// <summary>
    /// Width and height, in pixels, of the texture and sprite rectangle built for a friend's
    /// picture.
    /// </summary>
    public static readonly int FACEBOOK_PICTURE_SIZE = 100;

    public static GroundController Instance
    {
        get { return _instance; }
    }

    public int GroundCount
    {
        get
        {
            if (_groundObjList == null)
                return 0;

            return _groundObjList.Count;
        }
    }

    void Awake()
    {
        if (_instance == null)
            _instance = this;
        
        _cameraBoundHeight = CameraBound.height;
    }

    // Use this for initialization
    void Start ()
    {
        RegisterBodyTailedDelegate();
        // Removing before adding keeps at most one subscription of this handler from here.
        ShopController.Instance.onItemBought -= OnItemBought;
        ShopController.Instance.onItemBought += OnItemBought;
    }

    public void Initialize()
    {
        _root = transform.root.gameObject.GetComponent<UIRoot>();
        Stone = transform.FindChild("SoilCap");
        SetGround();
    }

    public void SetGround()
    {
        // Starts again from the baseline height, since each tile laid below adds its own height to
        // CameraBound.
        CameraBound.height = _cameraBoundHeight;

        // Tiles are destroyed here, but their cut lines live under CutlineRoot; those go in
        // ClearGround, which PutGroundWithLevelData calls next.
        for (int i = _groundObjList.Count - 1; i >= 0; i--)
            DestroyImmediate(_groundObjList[i]);

        _groundObjList.Clear();

        AdjustCameraBound();

        // -- Level test
        PutGroundWithLevelData();

    #region Social
        // Runs after the ground is rebuilt because friend pictures are placed on tiles found by
        // name.
        ResetFacebookFriend();
    #endregion
    }
    
    private void AdjustCameraBound()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(transform);
        // Converts the screen width into NGUI's virtual units, whose height is fixed at
        // activeHeight: a 1080x1920 screen with activeHeight 1280 gives 1080 * 1280 / 1920 = 720,
        // so x becomes -360.
        float width = (Screen.width * ((float)root.activeHeight / (float)Screen.height));

        CameraBound.transform.localPosition = new Vector3(-width / 2, CameraBound.transform.localPosition.y, CameraBound.transform.localPosition.z);
    }

    #region Private method
    private void RegisterBodyTailedDelegate()
    {
        // Removing before adding keeps this handler subscribed once from here.
        BodyController.Instance.onBodyTailed -= new BodyController.OnBodyTailedDelegate(OnBodyTailed);
        BodyController.Instance.onBodyTailed += new BodyController.OnBodyTailedDelegate(OnBodyTailed);
    }

    public void OnBodyTailed(GameObject newBodyObj)
    {

    }

    public void OnItemBought(ShopItemData item, ShopController.EBuyResult result)
    {
        // 길이증가 아이템을 구매했을때
        if (item.itemType != ShopItemData.EItemType.LENGTH_UP)
            return;

        // 증가 단위크기 만큼 땅을 추가해준다.
        int len = int.Parse(item.param);

        // Each bought length unit adds two tiles of the last level's soil, as growing past the
        // last level does, so every segment finds its Soil. item.param must parse as an int, or
        // int.Parse throws.
        for (int i = 0; i < len; i++)
            ExtendGround(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count - 1);
    }

    void PositionGround(GameObject targetGround, GameObject groundOnTop)
    {
        // Stays 0 for the first tile, so its friend docks get local y 0.
        float posY = 0;
        targetGround.transform.parent = this.transform;
        targetGround.transform.localScale = Vector3.one;

        // A tile with nothing above goes to local (1, 1, 1); PutFirstGround then resets its z to
        // 0.
        if (groundOnTop == null)
            targetGround.transform.localPosition = Vector3.one;
        else
        {
            Vector3 pos = groundOnTop.transform.localPosition;
            // Tiles grow downward: a tile above at y -300 with widget height 300 puts this one at
            // y -600.
            posY = pos.y - groundOnTop.GetComponent<UI2DSprite>().height;
            targetGround.transform.localPosition = new Vector3(0, posY, 0);
        }
        
        // Each friend dock found on the new tile, "FBFriendDock1" to "FBFriendDock5", gets its
        // local y set to posY while keeping x and z; absent docks are skipped.
        for (int i = 1; i <= MAX_FACEBOOK_FRIEND; i++)
        {
            Transform fbNode = targetGround.transform.FindChild("FBFriendDock" + i);

            if (fbNode == null)
                continue;
            
            fbNode.transform.localPosition = new Vector3(fbNode.transform.localPosition.x,
                                                         posY,
                                                         fbNode.transform.localPosition.z);
        }
    }
    #endregion

    /// <summary>
    /// 첫 흙을 깔아주는 메소드
    /// </summary>
    float PutFirstGround()
    {
        // The first tile always uses the default prefab and its own sprite, whatever soil was
        // requested, and is named "1".
        GameObject firstGround = InstantiateGroundObj();
        firstGround.name = "1";
        PositionGround(firstGround, null);

        firstGround.transform.localPosition = new Vector3(firstGround.transform.localPosition.x,
                                                          firstGround.transform.localPosition.y,
                                                          0);

        // Its cut line is hidden in place and never moved to CutlineRoot, unlike tiles added by
        // TailGround.
        firstGround.transform.FindChild("CutLinePanel").gameObject.SetActive(false);

        _groundObjList.Add(firstGround);

        // A second default tile follows at once through TailGround, so the list holds two tiles on
        // return and the Soil the caller attaches lands on tile "2", index 1, as GetSoilFromLength
        // expects.
        float tailHeight = TailGround();

        CameraBound.height += (int)tailHeight;

        PutStone();

        return tailHeight;
    }

    /// <summary>
    /// 메서드의 호출로 그라운드 오브젝트의 크기만큼 지형을 조성한다.
    /// </summary>
    /// <returns>
    /// 조성된 지형의 높이
    /// </returns>
    public float TailGround(string groundName)
    {
        // On an empty list the requested groundName is ignored and two default tiles are laid
        // instead.
        if (_groundObjList.Count == 0)
        {
            return PutFirstGround();
        }

        GameObject newObj = InstantiateGroundObj(groundName);
        
        PositionGround(newObj, _groundObjList[_groundObjList.Count - 1]);

        _groundObjList.Add(newObj);
        
        // Named after Add, so the name is the new 1-based position, such as "4" for the fourth
        // tile.
        newObj.name = string.Empty + _groundObjList.Count;

        // SetCutLine reads the list count, so it must run after Add.
        SetCutLine(newObj);
        
        // The returned height comes from the sprite's bounds, while PositionGround spaces tiles by
        // the widget's height.
        return newObj.GetComponent<UI2DSprite>().sprite2D.bounds.size.y;
    }

#region Social

    IDictionary<int, IList<FacebookScore>> FriendScores
    {
        get; set;
    }

    /// <summary>
    /// Hides every dock first, then, only while logged in, asks for friend scores and fills docks
    /// from the callback.
    /// </summary>
    public void ResetFacebookFriend()
    {
        ResetFacebookStatus();

        if (facebookHelper != null && facebookHelper.Logined)
        {
            facebookHelper.UpdateFriendScores(scores =>
            {
                foreach (KeyValuePair<int, IList<FacebookScore>> entry in scores)
                {
                    // The dock counter restarts for each entry of the score map; the player's own
                    // score takes no dock, and at most five friends per entry are placed.
                    int j = 0;

                    foreach (FacebookScore e in entry.Value)
                    {
                        if (e.user.id != facebookHelper.Id)
                        {
                            // The score picks the tile: a score of 7 puts the friend on the tile
                            // named "7", in dock j.
                            SetFacebookFriend(e.score, ++j, e.user);
                        }
                        
                        if (j >= MAX_FACEBOOK_FRIEND)
                            break;
                    }
                }
            });
        }
    }

    void ResetFacebookStatus()
    {
        // The connect button shows only when not logged in.
        facebookButton.gameObject.SetActive(!facebookHelper.Logined);

        // Scans every direct child, tiles and anything else, turning off any active dock; cut
        // lines already sit under CutlineRoot and are not scanned.
        for (int i = 0, j = transform.childCount; i < j; i++)
        {
            Transform ground = transform.GetChild(i);

            if (ground != null)
            {
                for (int k = 1; k <= MAX_FACEBOOK_FRIEND; k++)
                {
                    Transform fbNode = ground.transform.FindChild("FBFriendDock" + k);

                    if (fbNode == null)
                        continue;

                    if (fbNode.gameObject.activeSelf)
                    {
                        fbNode.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    void SetFacebookFriend(int score, int index, FacebookUser user)
    {
        // Any missing step among tile, dock, "Friend" child or its UI2DSprite ends the call with
        // nothing shown.
        Transform ground = transform.FindChild(score.ToString());

        if (ground == null)
            return;

        Transform fbNode = ground.transform.FindChild("FBFriendDock" + index);

        if (fbNode == null)
            return;

        Transform friend = fbNode.transform.FindChild("Friend");

        if (friend == null)
            return;

        UI2DSprite sprite = friend.gameObject.GetComponent<UI2DSprite>();

        if (sprite == null)
            return;

        // ~/Application/persistentDataPath/{user.id}.png

        string path = Path.Combine(Application.persistentDataPath, user.id + ".png");

        // A picture saved earlier under the user's id is loaded from disk; otherwise it is fetched
        // and saved there for next time.
        if (File.Exists(path))
        {
            var data = File.ReadAllBytes(path);

            // LoadImage resizes the texture to the decoded image, while the sprite rectangle still
            // covers 100x100 from the lower-left corner.
            Texture2D texture = new Texture2D(FACEBOOK_PICTURE_SIZE, FACEBOOK_PICTURE_SIZE, TextureFormat.ARGB32, false);
            
            texture.LoadImage(data);

            texture.name = Path.GetFileNameWithoutExtension(path);

            sprite.sprite2D = Sprite.Create(texture, new Rect(0, 0, FACEBOOK_PICTURE_SIZE, FACEBOOK_PICTURE_SIZE), Vector2.zero);

            fbNode.gameObject.SetActive(true);
        }
        else
        {
            // The dock appears only when this callback runs, which may be after this method
            // returns.
            facebookHelper.LoadProfile(user.id, (userId, texture) =>
                {
                    var data = texture.EncodeToPNG();

                    File.WriteAllBytes(path, data);

                    sprite.sprite2D = Sprite.Create(texture, new Rect(0, 0, FACEBOOK_PICTURE_SIZE, FACEBOOK_PICTURE_SIZE), Vector2.zero);
                    fbNode.gameObject.SetActive(true);
                });
        }
    }
#endregion

    public void SetCutLine(GameObject groundObj)
    {
        GameObject CutLineObj = groundObj.transform.FindChild("CutLinePanel").gameObject;

        // The list count already includes this tile, so odd counts hide the cut line and even
        // counts show a depth of count / 2 length units: a count of 6 shows 3 times
        // defaultBodyLengthUnit followed by the measure.
        if (_groundObjList.Count % 2 != 0)
        {
            CutLineObj.SetActive(false);
        }
        else
        {
            CutLineObj.SetActive(true);
            CutLineObj.transform.FindChild("DepthLabel").gameObject.GetComponent<UILabel>().text = string.Empty + (_groundObjList.Count / 2  * GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthUnit) + GameDataCenter.Instance.BribelixData.bribelixData.defaultBodyLengthMeasure;
            CutLineObj.transform.FindChild("Knife").gameObject.SetActive(false);
        }

        // Renamed to its tile's name before moving, so the cut line for tile "6" is found under
        // CutlineRoot as "6"; hidden ones from odd counts move there too.
        CutLineObj.name = CutLineObj.transform.parent.name;
        CutLineObj.transform.parent = CutlineRoot.transform;
    }

    public void SetKnifeVisible(int index, bool isVisible)
    {
        // This uses the same 2n+1 mapping as GetSoilFromLength, and names are 1-based, so index 2
        // looks for the cut line named "6". Cut lines are found by name under CutlineRoot, and a
        // missing name returns quietly.
        int groundIndex = (index+1) * 2 - 1;

        // groundIndex must fall inside the list, so the tile for that cut line exists.
        if (_groundObjList == null || groundIndex >= _groundObjList.Count)
            return;

        if (CutlineRoot.transform.FindChild((groundIndex + 1).ToString()) == null)
            return;

        GameObject CutLineObj = CutlineRoot.transform.FindChild((groundIndex + 1).ToString()).gameObject;
        CutLineObj.transform.FindChild("Knife").gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Maps index n to tile 2n - 1, one length unit earlier than GetSoilFromLength: index 1 reads
    /// tile index 1 and index 3 reads 5, while index 0 or any out-of-range result returns 0; the
    /// value is a world y.
    /// </summary>
    public float GetGroundY(int index)
    {
        int groundIndex = index * 2 - 1;

        if (_groundObjList == null || _groundObjList.Count <= groundIndex || groundIndex < 0)
            return 0;

        return _groundObjList[groundIndex].transform.position.y;
    }

    public float TailGround()
    {
        return TailGround(DEFAULT_GROUND_PREFAB);
    }

    GameObject InstantiateGroundObj()
    {
        return InstantiateGroundObj(DEFAULT_GROUND_PREFAB);
    }

    GameObject InstantiateGroundObj(string groundName)
    {
        // Every tile is a copy of the default prefab; only its sprite changes, and with the
        // default name the prefab's own sprite and color stay.
        GameObject newObj = Instantiate(Resources.Load(GROUND_PREFAB_PATH + DEFAULT_GROUND_PREFAB)) as GameObject;
        UI2DSprite sprite = newObj.GetComponent<UI2DSprite>();

        if (groundName != DEFAULT_GROUND_PREFAB)
        {
            Sprite groundImage = Resources.Load(GROUND_ELEMENT_PATH + groundName, typeof(Sprite)) as Sprite;
            
            if (groundImage == null)
            {
                Debug.LogWarning("Sprite is null! Path: " + GROUND_ELEMENT_PATH + groundName);

                // A missing image falls back to a fixed soil image tinted black; a found image
                // sets the color back to white.
                groundImage = Resources.Load(GROUND_ELEMENT_PATH + UNKNOWN_GROUND_IMAGE_NAME, typeof(Sprite)) as Sprite;
                sprite.color = Color.black;
            }
            else
            {
                sprite.color = Color.white;
            }
            
            sprite.sprite2D = groundImage;
        }

        return newObj;
    }

    private void PutStone()
    {
        // An empty list leaves the stone where it was.
        if (_groundObjList == null || _groundObjList.Count == 0)
            return;

        float botPosY;
        
        Vector3 bottomPosition = _groundObjList[_groundObjList.Count - 1].transform.localPosition;
        botPosY = bottomPosition.y;

        // The stone goes STONE_Y_OFFSET below the bottom tile's local y: a bottom tile at -3000
        // puts it at -3200.
        Stone.transform.localPosition = new Vector3(Stone.transform.localPosition.x,
                                                    botPosY - STONE_Y_OFFSET,
                                                    Stone.transform.localPosition.z);
    }

    // 모든 지형을 초기화 하는 메서드
    public void ClearGround()
    {
        // The cut lines left their tiles for CutlineRoot, so they go with the ground here.
        for (int i = CutlineRoot.transform.childCount - 1; i >= 0; i--)
            DestroyImmediate(CutlineRoot.transform.GetChild(i).gameObject);

        // An empty list returns only after the cut lines are gone.
        if (_groundObjList == null || _groundObjList.Count == 0)
            return;

        // Removing from the back keeps the remaining indices valid while destroying.
        for (int i = _groundObjList.Count - 1; i >= 0; i--)
        {
            GameObject obj = _groundObjList[i];
            _groundObjList.RemoveAt(i);
            DestroyImmediate(obj);
        }
    }

    public void PutGroundWithLevelData()
    {
        ClearGround();
        
        // The column covers every level and, when the saved length record is larger, extra levels
        // up to the record: 3 levels and a record of 5 give 5 levels, so 10 tiles are requested
        // and 11 laid, because the first request lays two.
        int levelEnd = GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count;

        if (gameData.data != null && gameData.data.totalLengthRecord > levelEnd)
        {
            levelEnd = gameData.data.totalLengthRecord; 
        }
        
        for (int i = 0; i < levelEnd; i++)
        {
            for (int j = 0; j < BODY_TO_GROUND_UNIT_RATIO; j++)
            {
                SoilData currentSoilData;
            
                if (i < GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count)
                {
                    currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList[i].Soil);
                }
                else
                {
                    // Levels past the end of the list reuse the last level's soil.
                    currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList[GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList.Count - 1].Soil);
                }
                
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                // Only the first of each pair gets a Soil; with the column started by two default
                // tiles, Soils land on indices 1, 3, 5 and so on.
                if (j % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        // The stone moves once, after the whole column is laid.
        PutStone();
    }

    /// <summary>
    /// Appends two tiles of level index's soil to the bottom; index must lie inside the level list.
    /// Soils stay on odd indices when the list held an odd count before, as it does after
    /// PutGroundWithLevelData.
    /// </summary>
    public void ExtendGround(int index)
    {
        {
            for (int j = 0; j < BODY_TO_GROUND_UNIT_RATIO; j++)
            {
                SoilData currentSoilData;
                currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList[index].Soil);
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                if (j % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        PutStone();
    }

    /// <summary>
    /// Lays up to five soil layers from an environment in order, appending to the current column
    /// unless isClear empties it first.
    /// </summary>
    public void PutGroundWithEnvironmentID(string id, bool isClear)
    {
        if (isClear)
        {
            ClearGround();
        }
        
        EnvironmentData  currentEnvironmentData = GameDataCenter.Instance.EnvironmentData.GetEnvironmentDataWithID(id);

        // A layer with a null or empty soil id is skipped; otherwise it adds SoilDeep1 times two
        // tiles, so a depth of 3 gives 6 tiles with Soils on the 1st, 3rd and 5th, and a depth of
        // zero or less adds none.
        if (currentEnvironmentData.Soil1 != null && currentEnvironmentData.Soil1.Length > 0)
        {
            for (int i = 0; i < currentEnvironmentData.SoilDeep1 * BODY_TO_GROUND_UNIT_RATIO; i++)
            {
                SoilData currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(currentEnvironmentData.Soil1);
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                if (i % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        // The same steps follow for layers 2 to 5, each using its own soil id and depth.
        if (currentEnvironmentData.Soil2 != null && currentEnvironmentData.Soil2.Length > 0)
        {
            for (int i = 0; i < currentEnvironmentData.SoilDeep2 * BODY_TO_GROUND_UNIT_RATIO; i++)
            {
                SoilData currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(currentEnvironmentData.Soil2);
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                if (i % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        if (currentEnvironmentData.Soil3 != null && currentEnvironmentData.Soil3.Length > 0)
        {
            for (int i = 0; i < currentEnvironmentData.SoilDeep3 * BODY_TO_GROUND_UNIT_RATIO; i++)
            {
                SoilData currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(currentEnvironmentData.Soil3);
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                if (i % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        if (currentEnvironmentData.Soil4 != null && currentEnvironmentData.Soil4.Length > 0)
        {
            for (int i = 0; i < currentEnvironmentData.SoilDeep4 * BODY_TO_GROUND_UNIT_RATIO; i++)
            {
                SoilData currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(currentEnvironmentData.Soil4);
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                if (i % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        if (currentEnvironmentData.Soil5 != null && currentEnvironmentData.Soil5.Length > 0)
        {
            for (int i = 0; i < currentEnvironmentData.SoilDeep5 * BODY_TO_GROUND_UNIT_RATIO; i++)
            {
                SoilData currentSoilData = GameDataCenter.Instance.SoilData.GetSoilWithID(currentEnvironmentData.Soil5);
                float tailHeight = TailGround(currentSoilData.img);

                CameraBound.height += (int)tailHeight;

                if (i % 2 == 0)
                {
                    Soil s = _groundObjList[_groundObjList.Count - 1].AddComponent<Soil>();
                    s.SetSoilData(currentSoilData);
                }
            }
        }

        // The stone moves once, after all layers are laid.
        PutStone();
    }

    public Soil GetSoilFromLength(int index)
    {
        // Length index n reads tile 2n + 1: index 2 gives tile index 5, the tile named "6".
        int groundIndex = (index+1) * 2 - 1;

        if (_groundObjList == null || _groundObjList.Count == 0)
        {
            Debug.Log("Null soil: " + _groundObjList.Count);
            return null;
        }
        
        if (groundIndex >= _groundObjList.Count)
        {
            // Past the end it returns the deepest Soil: the last tile if it carries one, else the
            // one above it, since Soils sit on every other tile.
            if (_groundObjList[_groundObjList.Count - 1].GetComponent<Soil>() != null)
                return _groundObjList[_groundObjList.Count - 1].GetComponent<Soil>();
            else
                return _groundObjList[_groundObjList.Count - 2].GetComponent<Soil>();
        }
        else if (groundIndex <= 0)
        {
            // Index -1 or below maps to the first tile, which PutFirstGround lays without a Soil,
            // so a column built here returns null.
            return _groundObjList[0].GetComponent<Soil>();
        }
        else
        {
            return _groundObjList[groundIndex].GetComponent<Soil>();
        }
    }

#region Social

    public void OnFacebookConnect()
    {
        // The indicator and slide hide while the question box is open, and both answers turn them
        // back on.
        baestIndicator.SetActive(false);

        slide.SetActive(false);


        analyticManager.LogEvent("Ground_Facebook", "Enter");

        // 연결 여부 묻기
        MessageBoxSetting setting = new MessageBoxSetting();
        setting.type = MessageBoxSetting.EMessageBoxType.TWO_BUTTONS;

        setting.title = LocalizationManager.Instance.GetText("Option_Link_Friend_Title");
        setting.message = LocalizationManager.Instance.GetText("Option_Link_Friend_Message");

        setting.onButtonPressed = delegate 
        {

            analyticManager.LogEvent("Ground_Facebook", "Connect");

            if (facebookHelper != null)
            {
                // Subscribing before Login lets the login result reach OnFacebookConnectResult.
                facebookHelper.LoginCallback += OnFacebookConnectResult;
            }

            // A missing helper or one already logged in skips login and refreshes the friend docks
            // directly.
            if (facebookHelper == null || facebookHelper.State == FacebookState.Logined)
            {
                ResetFacebookFriend();
            }
            else
            {
                facebookHelper.Login();
            }

            baestIndicator.SetActive(true);

            slide.SetActive(true);
        };
        setting.onNoButtonPressed = delegate 
        {
            baestIndicator.SetActive(true);

            slide.SetActive(true);
        };
        MessageBox.Instance.Show(setting);
    }

    void OnFacebookConnectResult(bool success)
    {
        // Unsubscribing first makes each subscription from OnFacebookConnect handle a single login
        // result.
        facebookHelper.LoginCallback -= OnFacebookConnectResult;
        
        if (success)
        {
            analyticManager.LogEvent("Ground_Facebook", "Success");

            ResetFacebookFriend();

            // After a successful login the Facebook id is linked to the player's account with
            // LoginSource.Facebook; on success the docks are refreshed again, and errors are
            // ignored.
            loginManager.Connect(facebookHelper.Id, GalnoVik.Login.Ids.LoginSource.Facebook, (statusCode, playerId) =>
            {
                // 페이스북 연결이 성공했으면

                Instance.ResetFacebookFriend();

            }, (statusCode, errorCode, errorMessage) =>
            {
            });
        }
        else
        {
            analyticManager.LogEvent("Ground_Facebook", "Failed");
        }
    }

#endregion
}
