/*
 * Shows the settings window and handles its buttons: name change, music and sound mute toggles, a
 * stored vibration toggle, login or logout, and closing. Callers record their own state name in
 * SettingsBackState before switching here. Close returns to that state and clears the value.
 */
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.RocketGameMobile.Lobby;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Translation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class SSettingsLobbyM : BaseStateLobbyM
	{
		public override string StateName => "Settings";

		public SSettingsLobbyM()
		{
			AddEnter(Enter);
			AddExit(Exit);

			Bind<string>("OnBtn", OnBtn);
		}

		private void Enter()
		{
			Settings.Model.Set("WindowSettings", true);
			UpdateExitButtonVisible();
		}

		private void Exit()
		{
			Settings.Model.Set("WindowSettings", false);
		}
		
		private void OnBtn(string btn)
		{
			switch (btn)
			{
				case "ChangeName":
					// Recorded so the name-change state can return here, the same way
					// SettingsBackState is used.
					Model.Set("ChangeNameBackState", "Settings");
					Parent.Change("ChangeName");
					break;
				case "Music":
					GlobalModelFields.Audio.MuteBgSound = !GlobalModelFields.Audio.MuteBgSound;
					break;
				case "Sound":
					GlobalModelFields.Audio.MuteAllSound = !GlobalModelFields.Audio.MuteAllSound;
					break;
				case "Vibro":
					ChangeToggle("DisableVibro");
					break;
				case "Close":
					// Example: if settings was opened from ScanQrRequiring, Close returns there;
					// with nothing recorded it falls back to Ready. Clearing the value stops a
					// stale entry from steering a later close.
					var back = Model.GetString("SettingsBackState");
					Model.Set("SettingsBackState", null);
					Parent.Change(string.IsNullOrEmpty(back) ? "Ready" : back);
					break;
			}

			// Login and Logout do nothing while the login system is disabled, which
			// MobileLobbyMain sets for every language other than en.
			if (!GlobalModelFields.DisableLoginSystem)
			{
				switch (btn)
				{
					case "Logout":
						Logout();
						break;
					case "Login":
						Model.Set("AuthBackState", "Settings");
						Parent.Change("GetOtpState");
						break;
				}
			}
		}

		private void ChangeToggle(string key)
		{
			// Flips the stored flag, writes it to the global model, and passes it to DataSaver
			// under the same key.
			var toggle = !Settings.GlobalModel.GetBool(key);
			Settings.GlobalModel.Set(key, toggle);
			DataSaver.Save(toggle, key);
		}

		private void Logout()
		{
			GlobalModelFields.Services.TokenService.Logout();
		}

		private void UpdateExitButtonVisible()
		{
			// Guests see Login and signed-in users see Logout. This is checked only on entry, so a
			// change while the window is open is not reflected until the next visit.
			var isGuest = GlobalModelFields.Services.TokenService.IsGuest();
			
			Settings.Model.Set("LoginButtonVisible", isGuest);
			Settings.Model.Set("LogoutButtonVisible", !isGuest);
		}
	}
}
