/*
 * Shows the screen that asks the user to scan a QR code, and waits for a referrer to appear. A
 * repeating check adopts a referrer delivered by deep link and clears the global value, or leaves
 * as soon as a referrer has been set some other way. Buttons open the scanner or the settings
 * state.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class SScanQrRequiringLobbyM : BaseStateLobbyM
	{
		public override string StateName => "ScanQrRequiring";

		public SScanQrRequiringLobbyM()
		{
			AddEnter(EnterThis);
			AddExit(ExitThis);
			
			AddLoop(CheckDeepLink, 1);
			
			Bind<string>("OnBtn", OnBtn);
		}

		private void EnterThis()
		{ 
			Model.Set("WindowMain", false);
			Model.Set("WindowScanQrRequiring", true);
		}
		
		private void CheckDeepLink()
		{
			if (Settings.GlobalModel.GetLong("ReferrerIdDeepLink") != 0)
			{
				ReferrerUtils.ReferrerId = Settings.GlobalModel.GetLong("ReferrerIdDeepLink");
				// Reset to 0 so the same deep link is not applied again later.
				Settings.GlobalModel.Set("ReferrerIdDeepLink", 0);

				Parent.Change(GetFirstState());
				return;
			}

			// Covers a referrer set elsewhere while this screen is open.
			if (ReferrerUtils.ReferrerId != 0)
				Parent.Change(GetFirstState());
		}

		private void OnBtn(string btn)
		{
			switch (btn)
			{
				case "ScanQR":
					Parent.Change("ScanQr"); 
					break; 
				case "SettingsButton":
					Model.Set("SettingsBackState", "ScanQrRequiring");
					Parent.Change("Settings");
					break;
			}
		}

		private void ExitThis()
		{
			// The windows are swapped back only when a referrer exists. Leaving for the scanner or
			// settings without one keeps the main window hidden.
			if (ReferrerUtils.ReferrerId != 0)
			{
				Model.Set("WindowMain", true);
				Model.Set("WindowScanQrRequiring", false);
			}
		}
	}
}
