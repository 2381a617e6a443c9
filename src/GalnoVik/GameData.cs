/*
 * Loads the preloaded save through SaveDataCenter and makes sure it has a dynamic data object;
 * Preload reports true only when that data has a non-empty Name.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace GalnoVik{
public class GameData : MonoBehaviour
{
	private PreloadData preloadData { get; set; }
	public BribelixDynamicData data {
		get { return (preloadData != null) ? preloadData.dynamicData : null; }
	}

	public bool Preload ()
	{
		this.preloadData = SaveDataCenter.Instance.PreloadSavedData();
		
		if(this.preloadData != null && this.preloadData.dynamicData == null){
			this.preloadData.dynamicData = new BribelixDynamicData();
		}
		
		return this.preloadData != null && this.preloadData.dynamicData != null && 
			!string.IsNullOrEmpty(this.preloadData.dynamicData.Name);
	}
}
}
