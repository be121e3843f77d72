/*
 * Resolves four web launch settings into GlobalModel. Each one is taken first from the page URL
 * query, then from a JavaScript-side value, then from a fixed default, so later readers of
 * GlobalModel see one resolved value.
 */
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Game;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.TcpClient;
using UnityEngine;

namespace SolreTec.WebInternal
{
	
	public class GalleNoTools
	{
		public static void LoadInfo()
		{
			GlobalModel.Set("BillingName", GetParam("BILLING_NAME", "billing_name", "demobill"));
			GlobalModel.Set("Currency", GetParam("CURRENCY", "currency", "FUN"));
			GlobalModel.Set("ApiPath", GetParam("API_PATH", "api_path", "v1/api"));
			GlobalModel.Set("WsPrefix", GetParam("WS_PREFIX", "ws_prefix", ""));
		}


		/// <summary>
		/// An empty string counts as missing at both stages, so a blank query parameter falls
		/// through to the JS value. For example, no "currency" in the URL and no CURRENCY value
		/// gives "FUN".
		/// </summary>
		public static string GetParam(string paramJsName, string paramQueryName, string defaultValue)
		{
			string retVal = WebUtils.ExtractField(Application.absoluteURL, paramQueryName);

			if (string.IsNullOrEmpty(retVal))
			{
				retVal = WebUtils.GetParamValue(paramJsName, null);
				Log.Info("GetParam from JS: " + paramJsName + "=" + retVal);
			} else
			{
				Log.Info("GetParam from query: " + paramQueryName + "=" + retVal);
			}

			if (string.IsNullOrEmpty(retVal))
			{
				retVal = defaultValue;
				Log.Info("Set default param: " + paramJsName + "=" + retVal);
			}

			return retVal;
		}
	}
}
