/*
 * Builds the rocket game's object tree in code and wires each component by filling its private
 * fields by name through Host.Set. Game is shared by the mobile and web scenes, and only the
 * settings file handed to Startup differs. The helper Child creates a named object under a parent.
 * ModelButton adds a Button plus a ModelButton whose _name is the object's own name. Every field
 * is set right after its component is added, so the components read filled fields once the scene
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketGame;
using SolreTec.Common.Tools;
using SolreTec.Piggy.Tools;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameWL;
using SolreTec.RocketGameWL._SRC;
using SolreTec.RocketGameWL.UI.Jp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The mobile Rocket: the app's start (kept from the launcher when there is one), the game's main and player FSMs,
    // the player with its texts, auto panel, place container and buttons (the main button per state), the settings window,
    // the jackpots with their scroller.
    public static class Mobile_RocketScene
    {
        public static void Build()
        {
            // Mobile build settings; Web_RocketScene passes "WebClientSettings.json" instead.
            Game("ClientSettings.json");
        }

        internal static void Game(string settingsFile)
        {
            // Startup is created first and given its settings file before the game objects that
            // follow.
            Host.Set(new GameObject("Startup").AddComponent<Startup>(), "_settingsFile", settingsFile);
            var main = new GameObject("RocketGameMain");
            main.AddComponent<WebRocketGameMain>();
            main.AddComponent<RocketPlayerFsmHp>();

            var player = new GameObject("Player");
            player.AddComponent<RocketPlayerMobile>();
            var mainButton = Child(player, "MainButtonState").AddComponent<WlRocketPlayerMainButton>();
            // The per-state data type is a non-public nested class, so it is looked up by
            // reflection. A List of exactly that type is built so that it fits the button's field.
            var dataType = typeof(WlRocketPlayerMainButton).GetNestedType("WlPlayerMainButtonData", BindingFlags.NonPublic);
            var states = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(dataType));
            // The same list object is handed over before it is filled, so the states added below
            // are visible to the button.
            Host.Set(mainButton, "_buttons", states);
            Host.Set(mainButton, "_animOpen", mainButton.gameObject.AddComponent<AxAnim>());
            // Adds one entry for each of the four player states. Each entry has its own container
            // named after the state (for example "Ready") holding a "MainButton", and a _types
            // list containing only that state.
            foreach (var type in new[] { EPilotPlayerStateType.Ready, EPilotPlayerStateType.Bet, EPilotPlayerStateType.Play, EPilotPlayerStateType.WaitPlay })
            {
                var state = Activator.CreateInstance(dataType);
                var container = Child(mainButton.gameObject, type.ToString());
                Host.Set(state, "_container", container);
                Host.Set(state, "_btn", ModelButton(container, "MainButton"));
                Host.Set(state, "_types", new List<EPilotPlayerStateType> { type });
                states.Add(state);
            }

            var place = Child(player, "PlaceContainer").AddComponent<WlRocketPlaceContainer>();
            var placeBox = Child(place.gameObject, "Place");
            Host.Set(place, "_placeContainer", placeBox);
            Host.Set(place, "_placeText", Child(placeBox, "PlaceText").AddComponent<TextMeshProUGUI>());
            var bet = Child(player, "BetText");
            bet.AddComponent<TextMeshProUGUI>();
            bet.AddComponent<WlRocketPlayerBetText>();
            // The balance text hangs under the place container, not under the player. Its money
            // binding reads the model field "P1Balance".
            var balance = Child(place.gameObject, "BalanceText");
            balance.AddComponent<TextMeshProUGUI>();
            Host.Set(place, "_balanceContainer", balance);
            Host.Set(balance.AddComponent<TMPMoneyDataBind>(), "_textModelName", "P1Balance");
            var win = Child(player, "WinText");
            Host.Set(win.AddComponent<WlRocketPlayerWinText>(), "_text", win.AddComponent<TextMeshProUGUI>());
            var jp = Child(player, "JpText");
            Host.Set(jp.AddComponent<WlRocketPlayerJpText>(), "_jpText", jp.AddComponent<TextMeshProUGUI>());
            var autoPanel = Child(player, "AutoPanel");
            Host.Set(autoPanel.AddComponent<RocketPlayerAutoTopPanelEnabler>(), "_openCloseAnim", autoPanel.AddComponent<AxAnim>());
            // These buttons are only model buttons named after their object; no other component is
            // wired to them here.
            foreach (var name in new[] { "BetUp", "BetDown", "Auto", "LobbyButton" })
            {
                ModelButton(player, name);
            }

            var settings = new GameObject("SettingsWindow").AddComponent<MobileRocketSettingsWindow>();
            var content = Child(settings.gameObject, "SettingsContent");
            Host.Set(settings, "_content", content);
            Host.Set(settings, "_openBtn", Child(settings.gameObject, "SettingsButton").AddComponent<Button>());
            foreach (var name in new[] { "Close", "Sound", "Music" })
            {
                // Field names come from the button names: "Close" fills "_closeBtn", "Sound" fills
                // "_soundBtn" and "Music" fills "_musicBtn". Renaming an entry changes which field
                // it fills.
                Host.Set(settings, $"_{name.ToLower()}Btn", Child(content, name + "Button").AddComponent<Button>());
            }

            // The settings content starts hidden.
            content.SetActive(false);

            var jackpots = new GameObject("Jackpots");
            var space = jackpots.AddComponent<MobileJackpotEmptySpace>();
            Host.Set(space, "_emptySpace", Child(jackpots, "EmptySpace"));
            Host.Set(space, "_jpBar", Child(jackpots, "JpBar"));
            Host.Set(space, "_jpSmallBar", Child(jackpots, "JpSmallBar"));
            var list = Child(jackpots, "JackpotList");
            var scroller = jackpots.AddComponent<MobileJackpotScroller>();
            Host.Set(scroller, "_gridLayout", list.AddComponent<CenteredGridLayoutGroup>());
            Host.Set(scroller, "_containerRect", list.transform);
            Host.Set(scroller, "_parentRect", jackpots.transform);
            // Two jackpot items with orders 1 and 2, named "Jackpot1" and "Jackpot2". Each has a
            // view with Name, Value and MinBet texts, and the item holds its order and view.
            for (var order = 1; order <= 2; order++)
            {
                var item = Child(list, $"Jackpot{order}");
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

        /// <summary>
        /// Names both the object and the ModelButton's _name with the same string. For example,
        /// every state's "MainButton" shares that name under a different parent.
        /// </summary>
        private static Button ModelButton(GameObject parent, string name)
        {
            var button = Child(parent, name).AddComponent<Button>();
            Host.Set(button.gameObject.AddComponent<ModelButton>(), "_name", name);
            return button;
        }

        /// <summary>
        /// Creates a named object and parents it under the given one, so objects can be found by
        /// hierarchy path.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
}
