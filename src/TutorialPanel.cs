/*
 * Moves a tutorial panel between its starting local position and a fixed bottom y of -234, either
 * instantly or over 0.25 s, and picks the localization table for its text from the control scheme.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
	private static float yPosBottom = -234;

	public TMP_Text tutorialText;

	protected Vector3 _posOrig;

	protected RectTransform _rectTransform;
	
	public static string GetInputTable(bool forceTutorial = false)
	{
		// Returns "Switch" only under a gamepad when forceTutorial is false; every other case gets
		// "Tutorial".
		return (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad || forceTutorial) ? "Tutorial" : "Switch";
	}

	private void Awake()
	{
		_posOrig = transform.localPosition;
		_rectTransform = (RectTransform)transform;
	}

	public virtual void MoveToTop(bool moveInstantly = false)
	{
		if (moveInstantly)
		{
			_rectTransform.localPosition = _posOrig;
		}
		else
		{
			_rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);
		}
	}

	public virtual void MoveToBottom(bool moveInstantly = false)
	{
		if (moveInstantly)
		{
			_rectTransform.localPosition = new Vector3(_posOrig.x, yPosBottom, _posOrig.z);
		}
		else
		{
			_rectTransform.DOLocalMove(new Vector3(_posOrig.x, yPosBottom, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);
		}
	}
	
}
