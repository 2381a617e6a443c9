/*
 * Lets a popup list pick a sheet type, then pulls that sheet, or all sheets, from GoogleDocFetcher
 * at runtime. It shows the HUD mask during the pull and a message box with the result at the end.
 * Start fills the list, which has to happen before SyncData parses the chosen value back into the
 * enum.
 */
using UnityEngine;
using System;

public class RuntimeSyncDataController : MonoBehaviour 
{
    private UIPopupList _popupList;
    private UILabel _label;

    // Use this for initialization
    private void Start ()
    {
        _popupList = this.gameObject.GetComponent<UIPopupList>();
        _label = this.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        FillPopupList();
    }
    
    public void FillPopupList()
    {
        _popupList.items.Clear();
        // Lists enum values 0 through 16 by casting each index. ToString gives the name when the
        // value is defined and the number otherwise, and Enum.Parse accepts either form.
        for (int i = 0; i <= 16; ++i)
        {
            _popupList.items.Add(((GoogleDocFetcher.ESheetType)i).ToString());
        }
    }

    public void SyncData()
    {
        // Parse ESheetType
        GoogleDocFetcher.Instance.type = (GoogleDocFetcher.ESheetType)Enum.Parse(typeof(GoogleDocFetcher.ESheetType), _popupList.value);
        if (GoogleDocFetcher.Instance.type != GoogleDocFetcher.ESheetType.All)
        {
            GoogleDocFetcher.Instance.GetData();
            // Removing the handler before adding it keeps a single subscription no matter how
            // often SyncData runs, so OnSyncFinished fires once per completion.
            GoogleDocFetcher.Instance.onGetDataFinished -= OnSyncFinished;
            GoogleDocFetcher.Instance.onGetDataFinished += OnSyncFinished;
            HudController.Instance.mask.isVisible = true;
        }
        else
        {
            GoogleDocFetcher.Instance.GetAllData();
            GoogleDocFetcher.Instance.onGetAllDataFinished -= OnSyncFinished;
            GoogleDocFetcher.Instance.onGetAllDataFinished += OnSyncFinished;
            HudController.Instance.mask.isVisible = true;
        }
    }

    public void OnSyncFinished(bool isSuccessed)
    {
        MessageBoxSetting setting = new MessageBoxSetting();

        if (isSuccessed)
        {
            setting.message = "Sync Successed!";
        }
        else
        {
            setting.message = "Sync Failed!";
        }

        setting.onButtonPressed = null;
        setting.onButtonReleased = MessageBox.Instance.Hide;
        MessageBox.Instance.Show(setting);
    }
    
    public void OnListSelectionChange()
    {
        if (_popupList != null && _label != null)
        {
            _label.text = _popupList.value;
        }
    }
}
