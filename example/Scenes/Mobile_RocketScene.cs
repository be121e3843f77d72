using System;
using System.Reflection;
using org.ElvoMex.Tools;
using SolreTec.Piggy.Tools;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameWL._SRC;
using SolreTec.RocketGameWL.UI.Jp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The mobile Rocket: the game's main and player FSMs, the player with its texts and buttons, the jackpots.
    public static class Mobile_RocketScene
    {
        public static void Build()
        {
            var main = new GameObject("RocketGameMain");
            main.AddComponent<WebRocketGameMain>();
            main.AddComponent<RocketPlayerFsmHp>();

            var player = new GameObject("Player");
            player.AddComponent<RocketPlayerMobile>();
            var mainButton = Child(player, "MainButtonState").AddComponent<WlRocketPlayerMainButton>();
            var data = typeof(WlRocketPlayerMainButton).GetNestedType("WlPlayerMainButtonData", BindingFlags.NonPublic);
            Host.Set(mainButton, "_buttons", Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(data)));
            var bet = Child(player, "BetText");
            bet.AddComponent<TextMeshProUGUI>();
            bet.AddComponent<WlRocketPlayerBetText>();
            var balance = Child(player, "BalanceText");
            balance.AddComponent<TextMeshProUGUI>();
            Host.Set(balance.AddComponent<TMPMoneyDataBind>(), "_textModelName", "P1Balance");
            foreach (var name in new[] { "MainButton", "BetUp", "BetDown", "Auto", "LobbyButton" })
            {
                var button = Child(player, name);
                button.AddComponent<Button>();
                Host.Set(button.AddComponent<ModelButton>(), "_name", name);
            }

            var jackpots = new GameObject("Jackpots");
            var space = jackpots.AddComponent<MobileJackpotEmptySpace>();
            Host.Set(space, "_emptySpace", Child(jackpots, "EmptySpace"));
            Host.Set(space, "_jpBar", Child(jackpots, "JpBar"));
            Host.Set(space, "_jpSmallBar", Child(jackpots, "JpSmallBar"));
            for (var order = 1; order <= 2; order++)
            {
                var item = Child(jackpots, $"Jackpot{order}");
                var view = Child(item, "View").AddComponent<JackpotItemViewWL>();
                Host.Set(view, "_name", Child(view.gameObject, "Name").AddComponent<TextMeshProUGUI>());
                Host.Set(view, "_value", Child(view.gameObject, "Value").AddComponent<TextMeshProUGUI>());
                var minBet = Child(view.gameObject, "MinBet");
                Host.Set(view, "_minBetContainer", minBet);
                Host.Set(view, "_minBet", minBet.AddComponent<TextMeshProUGUI>());
                var jackpot = item.AddComponent<JackpotItemRocketWL>();
                Host.Set(jackpot, "_order", order);
                Host.Set(jackpot, "_view", view);
            }
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
}
