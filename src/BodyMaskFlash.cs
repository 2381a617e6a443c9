/*
 * Gives the sprite its own material using the Custom/SpriteFlashColor shader and copies
 * flashAmount into the shader's _FlashAmount whenever it changes, so animations or scripts can
 * drive a flash through one float.
 */
using UnityEngine;

public class BodyMaskFlash : MonoBehaviour
{
    public float flashAmount = 0f;
    public Material flashSpriteMaterial;
    private SpriteRenderer _renderer;

    private float _lastFlashAmount;

    void Awake()
    {
        _renderer = gameObject.GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        PrepareMaterial();
    }

    void Update()
    {
        // _lastFlashAmount starts at 0, so with the default flashAmount nothing is written until
        // the value first changes.
        if (!Mathf.Approximately(_lastFlashAmount, flashAmount))
        {
            flashSpriteMaterial.SetFloat("_FlashAmount", flashAmount);
            _lastFlashAmount = flashAmount;
        }
    }

    public void PrepareMaterial()
    {
        if(_renderer == null || _renderer.sprite == null)
        {
            return;
        }

        // Each call makes a new material bound to the current sprite's texture, so calling it
        // again after a sprite swap picks up the new texture.
        flashSpriteMaterial = new Material(Shader.Find("Custom/SpriteFlashColor"));
        flashSpriteMaterial.mainTexture = _renderer.sprite.texture;
        _renderer.material = flashSpriteMaterial;
    }
}
