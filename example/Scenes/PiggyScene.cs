/*
 * Builds the Piggy game from code under one Canvas object. Build creates the main game component,
 * a shared particles container and a fly-particle template. It then makes one hammer and one
 * player panel per player and passes the hammers, the panels' balance anchors and the
 * money-particles controller to the main component; the wheel, jackpots and icons follow. Each
 * helper creates one object with its children and returns the component the caller stores. Every
 * reference is set by field name through Host.Set, and objects used as templates are deactivated
 * once they are built.
 */
using BelsaLio.Common.Models;
using Coffee.UIExtensions;
using SolreTec.Common.GameComponents.Skin;
using SolreTec.Common.Tools;
using SolreTec.Piggy;
using SolreTec.Piggy.Base;
using SolreTec.Piggy.Colors;
using SolreTec.Piggy.Tools;
using SolreTec.Piggy.Tools.Anims;
using SolreTec.Piggy.Tools.Indexing;
using SolreTec.Piggy.Views;
using SolreTec.Piggy.Views.Hammers;
using SolreTec.Piggy.Views.Jackpot;
using SolreTec.Piggy.Views.PlayerIcons;
using SolreTec.Piggy.Views.PlayerPanel;
using SolreTec.Piggy.Views.Wheel;
using org.ElvoMex.Tools.Anims.AnimCore;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The Piggy game: its start, the hammers, the player panels, the wheel with its stars, the jackpots and the icons.
    public static class PiggyScene
    {
        /// <summary>
        /// Players sizes the hammer, anchor, star and star-slot arrays and the loops that fill
        /// them; it must not exceed Keys.Length, since player i is given Keys[i - 1].
        /// </summary>
        private const int Players = 2;
        private static readonly Key[] Keys = { Key.Space, Key.Enter };

        public static void Build()
        {
            new GameObject("Startup").AddComponent<Startup>();
            var main = new GameObject("PiggyGame").AddComponent<PiggyGameMain>();
            var canvas = new GameObject("Canvas");
            var particles = Child(canvas, "Particles");

            // One inactive fly-particle template is shared: the money particles, every wheel star
            // and the wheel's win particles all receive this same instance.
            var flyPrefab = FlyView(canvas, "FlyParticlePrefab");
            var money = Child(canvas, "MoneyParticles").AddComponent<ParticlesQueueFlyController>();
            Host.Set(money, "_particlesPrefab", flyPrefab);

            var anchors = new Transform[Players];
            var hammers = new HammerView[Players];
            var hammersRoot = Child(canvas, "Hammers");
            var panels = Child(canvas, "Players");
            // Players are numbered from 1 in object names and _index values while arrays start at
            // 0, so i + 1 is passed; with two players this yields Hammer1, Hammer2, Player1 and
            // Player2.
            for (var i = 0; i < Players; i++)
            {
                hammers[i] = Hammer(hammersRoot, i + 1);
                // The balance object returned by Panel becomes that player's balance anchor for
                // the main component.
                anchors[i] = Panel(panels, i + 1, particles.transform).transform;
            }

            Host.Set(hammersRoot.AddComponent<HammersListView>(), "_hammers", hammers);
            Host.Set(main, "_playersCount", Players);
            Host.Set(main, "_particlesContainer", particles.transform);
            Host.Set(main, "_balanceAnchors", anchors);
            Host.Set(main, "_moneyParticles", money);

            Wheel(canvas, flyPrefab);
            Jackpots(canvas);
            Icons(canvas);
        }

        /// <summary>
        /// Builds one hammer: a canvas group, show and hide animations on their own children, a hit
        /// part, a jackpot part and a balance anchor, and returns the HammerView for the list.
        /// </summary>
        private static HammerView Hammer(GameObject root, int index)
        {
            var go = Child(root, $"Hammer{index}");
            var hammer = go.AddComponent<HammerView>();
            Host.Set(hammer, "_hammerCanvas", go.AddComponent<CanvasGroup>());
            Host.Set(hammer, "_showHammerAnim", Child(go, "ShowAnim").AddComponent<AxAnim>());
            Host.Set(hammer, "_hideHammerAnim", Child(go, "HideAnim").AddComponent<AxAnim>());

            var hit = Child(go, "Hit");
            // The hit object's Animator is wrapped in an AxUnityAnimator, and HammerHitAnimator is
            // given that wrapper rather than the Animator itself, together with the HitImpact
            // transform.
            var animator = hit.AddComponent<AxUnityAnimator>();
            Host.Set(animator, "_animator", hit.AddComponent<Animator>());
            var hitAnimator = hit.AddComponent<HammerHitAnimator>();
            Host.Set(hitAnimator, "_hammerAnimator", animator);
            Host.Set(hitAnimator, "_hitImpactTransform", Child(hit, "HitImpact").transform);

            var jp = Child(go, "Jackpot");
            var jackpot = jp.AddComponent<HammerViewJackpotPart>();
            Host.Set(jackpot, "_raysParticlesGlow", Child(jp, "Rays").transform);
            Host.Set(jackpot, "_sparclesParticlesGlow", Child(jp, "Sparkles").AddComponent<ParticleSystem>());
            Host.Set(jackpot, "_hammerBackGlow", Child(jp, "BackGlow").AddComponent<Image>());
            Host.Set(jackpot, "_jackpotText", Text(jp, "JackpotText", "JACKPOT"));
            Host.Set(jackpot, "_hammerShadow", Child(jp, "Shadow").AddComponent<Image>());

            Child(go, "BalanceAnchor").AddComponent<HammerBalanceAnchor>();
            return hammer;
        }

        /// <summary>
        /// Builds one player's panel for a 1-based index and returns the balance object as the
        /// anchor; for index 2 the objects are Player2 and Balance2, and the key binder gets
        /// Keys[1], Enter.
        /// </summary>
        private static GameObject Panel(GameObject root, int index, Transform particles)
        {
            var go = Child(root, $"Player{index}");
            Host.Set(go.AddComponent<PiggyPlayerPanelDesktop>(), "_index", index);

            var balance = Child(go, $"Balance{index}");
            // With a null name, Text adds the TextMeshProUGUI to the balance object itself, so the
            // text shares its object with the money bind, which is given model name Balance and
            // the player's index.
            Text(balance, null, "");
            Host.Set(balance.AddComponent<IndexedTMPMoneyDataBind>(), "_textModelName", "Balance");
            // GetComponent returns the bind added on the line above, the only one on this object.
            Host.Set(balance.GetComponent<IndexedTMPMoneyDataBind>(), "_index", index);

            Host.Set(go.AddComponent<PiggyEnergyLogic>(), "_index", index);
            var keys = go.AddComponent<IndexedKeyboardDeviceKeyBinder>();
            Host.Set(keys, "_index", index);
            Host.Set(keys, "_keyboardInput", Keys[index - 1]);

            var buttons = Child(go, "Buttons");
            var buttonsView = buttons.AddComponent<PiggyPlayerButtonsView>();
            Host.Set(buttonsView, "_index", index);
            Host.Set(buttonsView, "_buttonsCanvas", buttons.AddComponent<CanvasGroup>());

            var income = Child(go, "Income");
            var incomeView = income.AddComponent<PiggyPlayerIncomeView>();
            Host.Set(incomeView, "_index", index);
            Host.Set(incomeView, "_textCanvas", income.AddComponent<CanvasGroup>());
            // The total score text fills three fields: the view's text, the text of its
            // TextAnimPinger, and the transform given as _addGotScoreTextFlyEndPos.
            var total = Text(income, "TotalScore", "");
            Host.Set(incomeView, "_totalGotScoreText", total);
            var pinger = total.gameObject.AddComponent<TextAnimPinger>();
            Host.Set(pinger, "text", total);
            Host.Set(incomeView, "_totalGotScorePinger", pinger);
            Host.Set(incomeView, "_totalFlyEndParticles", Child(income, "FlyEndParticles").AddComponent<UIParticle>());
            Host.Set(incomeView, "_addGotScoreTextFlyEndPos", total.transform);

            // The flying score template keeps its view, text and TextMaterialSkinnedPro on one
            // object; the skin and the view share the same text, and the object is deactivated
            // before it is handed over as _addGotScoreTextPrefab.
            var scorePrefab = Child(income, "FlyingScorePrefab");
            var score = scorePrefab.AddComponent<FlyingScoreView>();
            var scoreText = Text(scorePrefab, null, "");
            Host.Set(score, "_text", scoreText);
            var skin = scorePrefab.AddComponent<TextMaterialSkinnedPro>();
            Host.Set(skin, "_text", scoreText);
            Host.Set(score, "_materialSkinned", skin);
            scorePrefab.SetActive(false);
            Host.Set(incomeView, "_addGotScoreTextPrefab", score);

            var state = Child(go, "State");
            state.AddComponent<PiggyPlayerStateView>();
            // Creates one child per EPiggyPlayerStateType name, with only the one named None
            // active; PiggyPlayerStateView.SetState later shows the child whose name equals the
            // state's ToString, so these names must stay the enum's names.
            foreach (var name in System.Enum.GetNames(typeof(EPiggyPlayerStateType)))
            {
                Child(state, name).SetActive(name == "None");
            }
            return balance;
        }

        /// <summary>
        /// Builds the wheel: nine sectors on the Spin child, two active-sector borders, one light,
        /// an idle curve, one star per player in its own slot, and win particles, all sharing the
        /// given fly template.
        /// </summary>
        private static void Wheel(GameObject canvas, PiggyParticlesFlyView flyPrefab)
        {
            var go = Child(canvas, "Wheel");
            var wheel = go.AddComponent<PiggyWheelView>();
            var spin = Child(go, "Spin");
            Host.Set(wheel, "_wheelSpinTransform", spin.transform);
            Host.Set(wheel, "_wheelFrame", Child(go, "Frame").AddComponent<Image>());
            Host.Set(wheel, "_wheelFrameActive", new Sprite { name = "WheelFrameActive" });
            Host.Set(wheel, "_wheelFrameDeactive", new Sprite { name = "WheelFrame" });
            // Sector objects are named by position and multiplier: index 0 gives Sector0x5, index
            // 1 Sector1x10, index 2 Sector2x2, and the 5, 10, 2 pattern repeats three times.
            var multipliers = new[] { 5, 10, 2, 5, 10, 2, 5, 10, 2 };
            var sectors = new PiggyWheelSectorView[multipliers.Length];
            for (var i = 0; i < sectors.Length; i++)
            {
                var sector = Child(spin, $"Sector{i}x{multipliers[i]}");
                sectors[i] = sector.AddComponent<PiggyWheelSectorView>();
                Host.Set(sectors[i], "_highlightImage", Child(sector, "Highlight").AddComponent<Image>());
                Host.Set(sectors[i], "_shadowImage", Child(sector, "Shadow").AddComponent<Image>());
            }

            Host.Set(wheel, "_sectors", sectors);
            Host.Set(wheel, "_horizontalWheelSectorBorder", Border(go, "BorderHorizontal"));
            Host.Set(wheel, "_verticalWheelSectorBorder", Border(go, "BorderVertical"));
            var light = Child(go, "Light");
            var lightView = light.AddComponent<PiggyWheelLightView>();
            Host.Set(lightView, "_lightImage", light.AddComponent<Image>());
            Host.Set(wheel, "_lights", new[] { lightView });
            // The idle curve rises from 0 at time 0 to 1 at time 0.5 and falls back to 0 at time
            // 1.
            Host.Set(wheel, "_idleAnimationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));

            var starsGo = Child(go, "Stars");
            var stars = new PiggyWheelStarView[Players];
            var containers = new RectTransform[Players];
            for (var i = 0; i < Players; i++)
            {
                containers[i] = (RectTransform)Child(starsGo, $"StarSlot{i + 1}").transform;
                var star = Child(containers[i].gameObject, $"Star{i + 1}");
                stars[i] = star.AddComponent<PiggyWheelStarView>();
                Host.Set(stars[i], "_backgroundImage", star.AddComponent<Image>());
                Host.Set(stars[i], "_backgroundLightOnSprite", new Sprite { name = "StarOn" });
                Host.Set(stars[i], "_backgroundLightOffSprite", new Sprite { name = "StarOff" });
                Host.Set(stars[i], "_activeAnim", Child(star, "ActiveAnim").AddComponent<AxAnim>());
                Host.Set(stars[i], "_starsCount", Text(star, "Count", ""));
                Host.Set(stars[i], "_pulseAnim", Child(star, "PulseAnim").AddComponent<AxAnim>());
                Host.Set(stars[i], "_glowParticlesContainer", Child(star, "Glow").transform);
                // The PlayerColorUIParticlesCollection added here is fetched again by GetComponent
                // below, so the star's glow and fly-star collections are one component.
                Host.Set(stars[i], "_glowParticlesCollections", star.AddComponent<PlayerColorUIParticlesCollection>());
                Host.Set(stars[i], "_particlesTransform", Child(star, "FlyStars").transform);
                Host.Set(stars[i], "_flyStarPrefabDefault", flyPrefab);
                Host.Set(stars[i], "_flyStarCollections", stars[i].GetComponent<PlayerColorUIParticlesCollection>());
            }

            // Stars and slots are passed in the same order, so stars[i] is the child of
            // containers[i].
            var container = starsGo.AddComponent<PiggyWheelStarsContainer>();
            Host.Set(container, "_stars", stars);
            Host.Set(container, "_starContainers", containers);
            Host.Set(wheel, "_starsContainer", container);

            var win = go.AddComponent<PiggyWheelWinParticlesController>();
            Host.Set(win, "_trailParticlesPrefabDefault", flyPrefab);
            Host.Set(win, "_trailParticlesCollections", go.AddComponent<PlayerColorUIParticlesCollection>());
        }

        /// <summary>
        /// Creates a named border with a canvas group and a UIParticle on a Particles child, for
        /// the wheel's horizontal or vertical border field.
        /// </summary>
        private static PiggyWheelActiveSectorBorder Border(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var border = go.AddComponent<PiggyWheelActiveSectorBorder>();
            Host.Set(border, "_borderCanvas", go.AddComponent<CanvasGroup>());
            Host.Set(border, "_particles", Child(go, "Particles").AddComponent<UIParticle>());
            return border;
        }

        /// <summary>
        /// Builds three jackpot panels, Jackpot0 to Jackpot2, each named from the names array, with
        /// Ready and Win states and a three-second _winTime; the collection receives them in index
        /// order.
        /// </summary>
        private static void Jackpots(GameObject canvas)
        {
            var go = Child(canvas, "Jackpots");
            var names = new[] { "", "MINI", "" };
            var panels = new JackpotPanelView[names.Length];
            for (var i = 0; i < panels.Length; i++)
            {
                var panelGo = Child(go, $"Jackpot{i}");
                var win = Child(panelGo, "Win");
                // Win starts inactive; the Win state lists this object, and the Ready state lists
                // the Ready child.
                win.SetActive(false);
                panels[i] = panelGo.AddComponent<JackpotPanelView>();
                Host.Set(panels[i], "_jackpotName", names[i]);
                // The name image child takes the jackpot name as a suffix, so panel 1 gets
                // NameImageMINI.
                Host.Set(panels[i], "_jackpotNameImage", Child(panelGo, $"NameImage{names[i]}"));
                Host.Set(panels[i], "_jackpotNameText", Text(panelGo, "Name", ""));
                Host.Set(panels[i], "_jackpotCountText", Text(panelGo, "Count", ""));
                Host.Set(panels[i], "_winTime", 3f);
                // Ready has no animations, while Win plays one AxAnim added to the panel object
                // itself.
                Host.Set(panels[i], "_states", new System.Collections.Generic.List<JackpotPanelView.JackpotItemState>
                {
                    new JackpotPanelView.JackpotItemState { Type = EJackpotItemState.Ready, StateObjects = new[] { Child(panelGo, "Ready") }, Anims = new AxAnim[0] },
                    new JackpotPanelView.JackpotItemState { Type = EJackpotItemState.Win, StateObjects = new[] { win }, Anims = new[] { panelGo.AddComponent<AxAnim>() } }
                });
            }

            Host.Set(go.AddComponent<JackpotPanelsCollectionView>(), "_jackpotPanels", panels);
        }

        /// <summary>
        /// Builds one inactive icon template with skinned client and hammer images, a hammer
        /// Animator, hit particles and a reward plate, then four IconSlot positions and the list
        /// view that receives the template and the slots.
        /// </summary>
        private static void Icons(GameObject canvas)
        {
            var go = Child(canvas, "Icons");
            var prefab = Child(go, "IconPrefab");
            var icon = prefab.AddComponent<PlayerIconView>();
            Host.Set(icon, "_iconCanvas", prefab.AddComponent<CanvasGroup>());
            var clientImage = Child(prefab, "Client");
            var client = clientImage.AddComponent<ImageClientTypeSkinned>();
            Host.Set(client, "_image", clientImage.AddComponent<Image>());
            Host.Set(icon, "_iconImage", client);
            var hammerImage = Child(prefab, "Hammer");
            var hammer = hammerImage.AddComponent<ImageSpriteSkinned>();
            Host.Set(hammer, "_image", hammerImage.AddComponent<Image>());
            Host.Set(icon, "_hammerImage", hammer);
            Host.Set(icon, "_hammerAnimator", hammerImage.AddComponent<Animator>());
            Host.Set(icon, "_hitParticles", Child(prefab, "HitParticles").AddComponent<UIParticle>());
            var plate = Child(prefab, "RewardPlate");
            Host.Set(icon, "_rewardPlate", plate);
            Host.Set(icon, "_rewardPlateAnim", plate.AddComponent<AxAnim>());
            Host.Set(icon, "_rewardText", Text(plate, "Reward", ""));
            prefab.SetActive(false);

            var positions = new RectTransform[4];
            for (var i = 0; i < positions.Length; i++)
            {
                positions[i] = (RectTransform)Child(go, $"IconSlot{i}").transform;
            }

            var list = go.AddComponent<PlayerIconsListView>();
            Host.Set(list, "_iconsPositions", positions);
            Host.Set(list, "_iconViewPrefab", icon);
            go.AddComponent<PlayerIconsGeneratorLogic>();
        }

        /// <summary>
        /// Creates the shared fly-particle template: a UIParticle as its particle system, an empty
        /// player-part particles array, and an inactive object.
        /// </summary>
        private static PiggyParticlesFlyView FlyView(GameObject parent, string name)
        {
            var go = Child(parent, name);
            var view = go.AddComponent<PiggyParticlesFlyView>();
            Host.Set(view, "_particleSystem", go.AddComponent<UIParticle>());
            Host.Set(view, "_playerPartParticles", new ParticleSystem[0]);
            go.SetActive(false);
            return view;
        }

        /// <summary>
        /// Adds a TextMeshProUGUI with the given text to a new child, or to the parent itself when
        /// name is null, and returns it.
        /// </summary>
        private static TMP_Text Text(GameObject parent, string name, string text)
        {
            var go = name == null ? parent : Child(parent, name);
            var tmp = go.AddComponent<TextMeshProUGUI>();
            tmp.text = text;
            return tmp;
        }

        /// <summary>
        /// worldPositionStays false keeps each new child's local transform at its defaults instead
        /// of compensating for the parent's world pose.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
