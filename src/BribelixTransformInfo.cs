/// <summary>
/// Serializable set of mouth height and min/max head layout values.
/// </summary>
[System.Serializable]
public class BribelixTransformInfo
{
		public float MouthHeight;
		public float MinFaceY;
		public float MinMouthY;
		public float MinLowerLipsY;
		public float MinHeadMiddleScaleY;
		public float MaxHeadMiddleScaleY;
}
