/*
 * Runs the camera QR scan step of the lobby. Entering starts the scanner with result and error
 * callbacks and shows a wait window; leaving stops the scanner and hides the window. A scanned
 * string is parsed for a referrer id. A non-zero id is stored and the machine moves on, while zero
 * is treated as an incorrect-format camera error. Camera errors lead to the error message state,
 * and the state shown after it depends on whether a referrer is already known.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Translation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class SScanQrLobbyM : BaseStateLobbyM
	{
		public override string StateName => "ScanQr";

		public SScanQrLobbyM()
		{
			AddEnter(EnterThis);
			AddExit(ExitThis);

			// Also bound as a named event, so a result can arrive through the state machine as
			// well as through the scanner callback.
			Bind<string>("OnQrCodeScanResult", OnQrCodeScanResult);
		}
		
		private void EnterThis()
		{ 
			GlobalModelFields.Services.QrScannerService.StartScan(OnQrCodeScanResult, ScanError);
			Model.Set("WaitWindow", true);
		}

		private void ScanError(ECameraError err)
		{
			switch (err)
			{
				case ECameraError.NotInitialized:
				case ECameraError.Unknown:
				case ECameraError.NoCamera:
				case ECameraError.PermissionDenied:
				case ECameraError.IncorrectFormat:
					Model.Set("ErrorTitle", Text.Get($"app.rocket_mobile.lobby.error_camera.title"));
					// The text key ends in the lowercased enum name; for example, PermissionDenied
					// gives the key ending error_camera.permissiondenied.
					Model.Set("ErrorText", Text.Get($"app.rocket_mobile.lobby.error_camera.{err.ToString().ToLower()}"));
					// After the message, the user goes back to the scan-required screen if there
					// is still no referrer, or to the first state if there is one.
					Model.Set("ErrorNextState", ReferrerUtils.ReferrerId == 0 ? "ScanQrRequiring" : GetFirstState());
					Parent.Change("ErrorMessage");
					break;
				default:
					// Any other error value shows no message and moves on as after a scan.
					MoveToNextState();
					break;
			}
		}

		private void OnQrCodeScanResult(string referIdString)
		{
			Log.Info(referIdString);
			Model.Set("ReferrerIdString", referIdString);
			var extracted = WebUtils.ExtractReferrer(referIdString);
			Log.Info($"extracted={extracted}");
			// Zero means no referrer could be extracted from the scanned text.
			if (extracted != 0)
			{
				ReferrerUtils.ReferrerId = extracted;
				MoveToNextState();
			}
			else
				ScanError(ECameraError.IncorrectFormat);
		}

		private void MoveToNextState()
		{
			Parent.Change(ReferrerUtils.ReferrerId == 0 ? "ScanQrRequiring" : GetFirstState());
		}
		
		private void ExitThis()
		{
			GlobalModelFields.Services.QrScannerService.StopScan();
			Model.Set("WaitWindow", false);
		}
	}
}
