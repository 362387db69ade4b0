/*
 * Draws an outline around an Image by swapping its material between the original and a
 * per-instance copy of an outline material, driven by pointer hover, UI selection and
 * navigation-layer changes. A keep-active flag pins the outline on; while it is set, hover and
 * deselect leave the material alone, and select and deselect only change the thickness. While
 * enabled, it pushes the sprite's center and bounds into the outline material before each camera
 * renders. Thickness is 3 pixels under the gamepad scheme and 1 under mouse, and the shader scale
 * is widened to make room for it.
 */
using DG.Tweening;
using Platforms.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Common;

public class UISymbol : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.ISelectHandler, UnityEngine.EventSystems.IDeselectHandler
{
	public bool overrideColor;
	public Color outlineColor = new Color(0.5f,0,1);
		
	/// <summary>
	/// Passed to the shader's Shrink property every time the thickness is set.
	/// </summary>
	[SerializeField]
	private float _shrinkFactor = 1f;
	
	// SPRITE MATERIAL
	private Material _outlineMaterial;
	private Material _origMaterial;

	private Image _image;
	private bool _keepOutlineActive;

	/// <summary>
	/// Captured the first time a thickness is set; a zero vector means it has not been captured
	/// yet.
	/// </summary>
	private Vector3 _startScale;


	public const int OutlineThicknessGamepad = 3;
	public const int OutlineThicknessMouse = 1;

	private void Awake()
	{
		InitMaterial();
		
		NavigationLayer.OnCurrentLayerChanged += OnLayerChanged;
		
	}
	
	private void OnDestroy()
	{
		NavigationLayer.OnCurrentLayerChanged -= OnLayerChanged;
	}

	
	private void OnEnable()
	{
		// A symbol that is enabled while it is already the gamepad selection gets its outline at
		// once.
		OnLayerChanged();
		
		RenderPipelineManager.beginCameraRendering += OnCameraRenderBegin;
	}
	
	private void OnDisable()
	{
		_image.material = _origMaterial;
		RenderPipelineManager.beginCameraRendering -= OnCameraRenderBegin;
	}
	
	private void InitMaterial()
	{
		if (_image == null)
		{
			_image = GetComponent<Image>();
			if (_image == null)
			{
				enabled = false;
				Debug.LogError("No Image found - Ui Symbol needs a Image to work");
				return;
			}
		}
		
		// Once the original material has been captured, later calls return here, so the outline
		// copy is created only once.
		if (_origMaterial != null) return;
		
		_origMaterial = _image.material;
		
		// A copy keeps this symbol's color and thickness changes off the shared resource and off
		// other symbols.
		_outlineMaterial = Instantiate(Resources.Load<Material>("OutlineSpriteMaterial"));
		
		// Without overrideColor, the serialized color is replaced with white.
		if (!overrideColor) outlineColor = new Color(1, 1, 1);
		
		_outlineMaterial.SetColor(SpriteOutline.ShaderProperties.OutlineColor, outlineColor);
		
		_outlineMaterial.SetVector(SpriteOutline.ShaderProperties.SpriteBounds, SpriteOutlineHelper.GetSpriteBounds(_image));
	}

	
	private void UpdateMaterialPosition()
	{
		_outlineMaterial.SetVector(SpriteOutline.ShaderProperties.WorldPosition, SpriteOutlineHelper.GetSpriteCenter(_image));
		_outlineMaterial.SetVector(SpriteOutline.ShaderProperties.SpriteBounds, SpriteOutlineHelper.GetSpriteBounds(_image));
	}


	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (_keepOutlineActive) return;

		_image.material = _outlineMaterial;

		// Calls from code with null event data switch the material but leave the thickness as it
		// is.
		if(eventData != null)
			SetOutlineThickness(OutlineThicknessMouse);

	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (_keepOutlineActive) return;
		
		// Moving onto a child of this object is not a full exit, so the outline stays.
		if (!eventData.fullyExited)
			return;

		_image.material = _origMaterial;
	}

	public void SetOutlineColor(Color color)
	{
		if (_outlineMaterial == null)
		{
			InitMaterial();
		}
		_outlineMaterial.SetColor(SpriteOutline.ShaderProperties.OutlineColor, color);
	}

	public void SetOutlineActive()
	{
		InitMaterial();
		_image.material = _outlineMaterial;
		_keepOutlineActive = true;
	}

	public void SetOutlineInactive()
	{
		InitMaterial();
		_image.material = _origMaterial;
		_keepOutlineActive = false;
	}

	public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
	{
		var isGamepad = MainManager.CurrentControlScheme == EControlScheme.Gamepad;
		
		if (_keepOutlineActive)
		{
			// While pinned, selection only switches to the thickness of the current scheme.
			SetOutlineThickness(isGamepad
				? OutlineThicknessGamepad
				: OutlineThicknessMouse);
			return;
		}

		_image.material = _outlineMaterial;

		SetOutlineThickness(isGamepad
			? OutlineThicknessGamepad
			: OutlineThicknessMouse);
	}

	public void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
	{
		if (_keepOutlineActive)
		{
			SetOutlineThickness(OutlineThicknessMouse);
			return;
		}
		
		_image.material = _origMaterial;
	}

	private void OnLayerChanged()
	{
		// Only a gamepad user whose current selection is this object gets the outline after a
		// layer change.
		if (	MainManager.CurrentControlScheme != EControlScheme.Gamepad ||
		        UnityEngine.EventSystems.EventSystem.current == null ||
		        UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != gameObject)
			return;

		if (_keepOutlineActive)
			return;
		
		_image.material = _outlineMaterial;
	}
	
	private void SetOutlineThickness(int pixels)
	{
		if(_startScale == new Vector3()){
			_startScale = transform.localScale;
		}
		
		Rect rect = _image.sprite.textureRect;


		// The scale grows the quad by the outline width on both sides. For example, a
		// 64-pixel-wide sprite with 3 pixels gives (64 + 6) / 64 = 1.09375.
		float xScale = 1.0f/rect.width * (rect.width + pixels * 2);
		float yScale = 1.0f/rect.height * (rect.height + pixels * 2);
		Vector3 scale = Vector3.Scale(_startScale, new Vector3(xScale, yScale));
		
		// Writes go to whatever material the Image currently has, not to the outline field.
		_image.material.SetFloat(SpriteOutline.ShaderProperties.OutlineThickness,pixels);
		_image.material.SetVector(SpriteOutline.ShaderProperties.Scale, scale);
		
		_image.material.SetFloat(SpriteOutline.ShaderProperties.Shrink, _shrinkFactor);
	}

	private void OnCameraRenderBegin(ScriptableRenderContext arg1, Camera arg2)
	{
		UpdateMaterialPosition();
	}
	
}
