/*
 * A Unity component with no fields or methods of its own, so attaching it to a GameObject adds
 * nothing beyond what MonoBehaviour itself provides.
 */
using org.ElvoMex.Core;
using static org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGameMobile.Lobby;
using ZalmeNo.Internal.Client;
using ZalmeNo.Internal.Proto;
using UnityEngine;
using Logger = ZalmeNo.Internal.Client.Logger;

namespace SolreTec.RocketGameMobile
{
    public class InstallReferrerManager : MonoBehaviour
    {
    }
}
