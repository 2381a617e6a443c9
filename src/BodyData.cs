/*
 * Serializable definition of one body type: editable stats, plus localized texts looked up by id
 * with a suffix, and a sprite loaded from the img name when the data is converted. The combo ratio
 * list is created lazily on first read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BodyData
{  
		public string id = string.Empty;
		public UnityEngine.Sprite Image;
		public float growingTime;
		public int sellingPrice;
		public int Rarity;
		public Color Tint = Color.white;
		public int index = -1;
		public int Length = 1;
	
		/// <summary>
		/// Each TEXT_ property builds its key from id plus a suffix, e.g. id "x" gives "x_name". It
		/// returns an empty string while no LocalizationManager instance exists.
		/// </summary>
		public string TEXT_name
		{
			get{
					if(LocalizationManager.Instance == null) return string.Empty;
					else return LocalizationManager.Instance.GetText(id+"_name");
			}
		}
		public string TEXT_deep
		{
			get{
					if(LocalizationManager.Instance == null) return string.Empty;
					else return LocalizationManager.Instance.GetText(id+"_deep");
			}
		}
		public string TEXT_description
		{
			get{
					if(LocalizationManager.Instance == null) return string.Empty;
					return LocalizationManager.Instance.GetText(id+"_description");
			}
		}
		public string img;
		public string imgSoil;
		public int old;
	    public string RateUs; 
		public string Combo2;
		public string Combo3;
		public string Combo4;
		public string Combo5;
		public List<float> _comboBonusRatio;

		[ExecuteInEditMode]
		public void ConvertToGameData()
		{
				if(_comboBonusRatio == null) 
						_comboBonusRatio = new List<float>();
				
				// Clearing leaves the list empty after every conversion, so ComboBonusRatio
				// returns an empty list rather than null.
				_comboBonusRatio.Clear();
				Debug.Log("Convert gamedata: " + id);
				// Image is only replaced when img is non-empty; otherwise a sprite set in the
				// inspector stays.
				if(img!=null && img.Length>0){Image = BodyDataCenter.GetBodySprite(img);}
				
		}
		public List<float> ComboBonusRatio {
				get
				{
						// The first read with a null list runs the full conversion, which also
						// reloads the sprite.
						if(_comboBonusRatio == null) ConvertToGameData();
						return _comboBonusRatio;
				}
		}
		
}
