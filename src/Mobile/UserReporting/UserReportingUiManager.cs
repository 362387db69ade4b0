/*
 * Holds the references for a user report popup: report, submit and cancel buttons, mail and
 * message inputs and a screenshot option. It also holds a static JSON serializer with UTF-8
 * encoding and a list for game data. When OnPublish runs, the component logs that reporting is
 * disabled and removes its UI.
 */
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;

using Ateo.Common;

using Platforms.Ui;

namespace Mobile.UserReporting
{
	public class UserReportingUiManager : ComponentPublishBehaviour<UserReportingUiManager>
	{
		private static ISaveGameSerializer _serializer = new SaveGameJsonSerializer();
		private static Encoding _encoding = Encoding.UTF8;

		[SerializeField] private RewiredButton _reportButton;
		[SerializeField] private CanvasGroup _popupCanvasGroup;
		[SerializeField] private Image _background;

		[SerializeField] private TMP_InputField _mailInput;
		[SerializeField] private TMP_InputField _messageInput;
		[SerializeField] private GameObject _errorMessageInput;

		[SerializeField] private RewiredButton _submitButton;
		[SerializeField] private RewiredButton _cancelButton;

		[SerializeField] private bool _takeScreenshot = true;

		private List<SaveDataManager.GameData> _cachedGameDatas = new List<SaveDataManager.GameData>();



		protected override void OnPublish ()
		{
			Debug.Log("User Reporting Disabled - destroying Ui");
			// Destroying base.gameObject removes the whole UI hierarchy under this component, not
			// just the script.
			Destroy(base.gameObject);
		}
	}
}
