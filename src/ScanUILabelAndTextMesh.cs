/*
 * Declares an empty component that Unity also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScanUILabelAndTextMesh : MonoBehaviour {
}
