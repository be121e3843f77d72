/*
 * Builds the mobile lobby from code. A Startup object and a Lobby object sit at the root, and a
 * Canvas object holds children for the lobby's views, buttons, balance list, notification,
 * orientation and notch parts. Each component is created with AddComponent and then given its
 * references through Host.Set, which names the target field as a string, so the compiler does not
 * catch a misspelled field name. Child creates and parents every nested object.
 */
using org.ElvoMex.Tools;
using SolreTec.Common.Tools;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile._SRC;
using SolreTec.RocketGameMobile._SRC.MobileLobby;
using SolreTec.RocketGameMobile.Lobby;
using SolreTec.RocketGameMobile.MobileSystem;
using SolreTec.RocketGameMobile.Notify;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The mobile lobby: the app's start (kept from the launcher when there is one), its main behaviour with the lobby's FSM
    // and the views bound to its model.
    public static class Mobile_LobbyScene
    {
        public static void Build()
        {
            new GameObject("Startup").AddComponent<Startup>();
            new GameObject("Lobby").AddComponent<MobileLobbyMain>();
            var canvas = new GameObject("Canvas");

            var game = Child(canvas, "GameRocket");
            var item = game.AddComponent<MobileLobbyGameItem>();
            Host.Set(item, "_playBtn", game.AddComponent<Button>());
            // Mobile_Rocket matches the name Scenes.RegisterAll derives from Mobile_RocketScene by
            // cutting the trailing Scene, so renaming that class changes what this scene name
            // refers to.
            Host.Set(item, "_sceneName", "Mobile_Rocket");

            var pinButton = Child(canvas, "PinHideBtn");
            var pinHide = pinButton.AddComponent<MobilePinCodeHideBtn>();
            Host.Set(pinHide, "_playBtn", pinButton.AddComponent<Button>());
            Host.Set(pinHide, "_pinGo", Child(pinButton, "Pin"));
            Host.Set(pinHide, "_hideGo", Child(pinButton, "PinHidden"));

            // Each button's ModelButton gets its own object name, ResetPin or AllBalances, as
            // _name, so the object name and the name string stay equal.
            foreach (var name in new[] { "ResetPin", "AllBalances" })
            {
                var button = Child(canvas, name);
                button.AddComponent<Button>();
                Host.Set(button.AddComponent<ModelButton>(), "_name", name);
            }

            var balances = Child(canvas, "BalanceList");
            var balanceItem = Child(balances, "BalanceItem");
            var balanceView = balanceItem.AddComponent<MobileLobbyBalanceItem>();
            Host.Set(balanceView, "_tReferrerId", Child(balanceItem, "ReferrerId").AddComponent<TextMeshProUGUI>());
            Host.Set(balanceView, "_tBalance", Child(balanceItem, "Balance").AddComponent<TextMeshProUGUI>());
            Host.Set(balanceView, "_selected", Child(balanceItem, "Selected"));
            // The item is deactivated so it stays a hidden template; it is passed to the list as
            // _itemPrefab, and the list is given Content as its container.
            balanceItem.SetActive(false);
            var list = balances.AddComponent<MobileLobbyBalanceList>();
            Host.Set(list, "_itemPrefab", balanceView);
            Host.Set(list, "_container", Child(balances, "Content").transform);

            var notify = Child(canvas, "MessageNotify");
            var message = notify.AddComponent<MessageNotify>();
            Host.Set(message, "_anim", notify.AddComponent<Animator>());
            Host.Set(message, "_back", notify.AddComponent<Image>());
            Host.Set(message, "_textField", Child(notify, "Text").AddComponent<TextMeshProUGUI>());
            // The three sprites differ only by name, in the order info, cash in, cash out.
            Host.Set(message, "_sprites", new[] { new Sprite { name = "NotifyInfo" }, new Sprite { name = "NotifyCashIn" }, new Sprite { name = "NotifyCashOut" } });

            var orientation = Child(canvas, "Orientation").AddComponent<OrientationController>();
            Host.Set(orientation, "_horizontalObject", Child(orientation.gameObject, "Horizontal"));
            Host.Set(orientation, "_verticalObject", Child(orientation.gameObject, "Vertical"));

            Child(canvas, "ScreenAwake").AddComponent<MobileScreenAwakeController>();
            Child(canvas, "VolumeBtn").AddComponent<MobileVolumeButton>();
            var fullscreen = Child(canvas, "FullscreenBtn");
            Host.Set(fullscreen.AddComponent<MobileFullscreenButton>(), "_btn", fullscreen.AddComponent<Button>());
            Child(canvas, "NotchTop").AddComponent<NotchHeightSetterLayoutElement>();
            Child(canvas, "NotchPanel").AddComponent<NotchHeightSetterRect>();
        }

        /// <summary>
        /// SetParent with worldPositionStays false leaves the new child's local position, rotation
        /// and scale at their defaults instead of adjusting them to keep a world pose.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
