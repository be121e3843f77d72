/*
 * Sets up the piggy scene and routes input and server events. Awake installs a new SimpleModel and
 * seeds the player count, particle container and 1-based balance anchors. Start registers a
 * PiggyGameClient as the main client's handler, creates the updater, and for each place creates a
 * BalanceOffsetStorage plus its balance, animation, button and particle bindings. Update ticks the
 * updater and Destroy disposes it.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Tools;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Piggy.Data;
using SolreTec.Piggy.Tools;
using SolreTec.Piggy.Updaters;
using UnityEngine;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Piggy
{
    public class PiggyGameMain : Binder
    {
        private const float JackpotShowTime = 2.5f;

        [SerializeField] private int _playersCount = 2;
        [SerializeField] private Transform _particlesContainer;
        [SerializeField] private Transform[] _balanceAnchors;
        [SerializeField] private ParticlesQueueFlyController _moneyParticles;

        private PiggyGameClient _client;
        private PiggyGameUpdater _gameUpdater;

        public PiggyGameMain()
        {
            AddAwake(AwakeThis);
            AddStart(StartThis);
            AddUpdate(UpdateThis);
            AddDestroy(DestroyThis);
        }

        private void AwakeThis()
        {
            // Replaces the shared Settings.Model before any value is written.
            Settings.Model = new SimpleModel();
            Model.Set("PlayersCount", _playersCount);
            Model.Set("ParticlesContainer", _particlesContainer);
            for (var i = 0; i < _balanceAnchors.Length; i++)
            {
                // Anchors are stored under 1-based places: array element 0 becomes place 1.
                Model.Set(CommonUtils.Field(i + 1, "BalanceAnchor"), _balanceAnchors[i]);
            }
        }

        private void StartThis()
        {
            var mainClient = GlobalModelFields.MainGameClient;
            _client = new PiggyGameClient(Model, mainClient);
            Model.Set("PiggyGameClient", _client);
            mainClient.ClientHandler = _client;
            _gameUpdater = new PiggyGameUpdater(Model, mainClient);

            AutoBind<MwGameEvent>("OnGameEvent", OnGameEvent);
            for (var place = 1; place <= _playersCount; place++)
            {
                // A for-loop variable is shared across iterations, so each closure needs this
                // copy; without it, every binding would see place _playersCount + 1.
                var index = place;
                var balanceOffsets = new BalanceOffsetStorage(Model);
                Model.Set(CommonUtils.FieldBalance(index, nameof(BalanceOffsetStorage)), balanceOffsets);
                // Recomputes this place's offsets each time its BalanceReal changes.
                AutoBind(Constants.OnChanged(CommonUtils.Field(index, "BalanceReal")), () => balanceOffsets.Refresh(index));
                // The offset type maps to EPiggyBalanceReason by value; the int argument is
                // ignored.
                Model.EventManager.Bind<EPiggyBalanceOffset, long, int, float, float>(CommonUtils.Event(index, "AnimateBalanceOffsetChangeWithDelay"),
                    (offset, value, _, delay, animTime) => AnimateBalanceOffset(balanceOffsets, index, (EPiggyBalanceReason)offset, value, delay, animTime));
                // Reset animates by minus the current offset, which brings it to zero; with
                // animated false, the animation time passed is 0.
                Model.EventManager.Bind<EPiggyBalanceOffset, int, bool, float>(CommonUtils.Event(index, "AnimateBalanceOffsetReset"),
                    (offset, _, animated, animTime) => AnimateBalanceOffset(balanceOffsets, index, (EPiggyBalanceReason)offset,
                        -balanceOffsets.GetBalanceOffset((EPiggyBalanceReason)offset, index), 0f, animated ? animTime : 0f));
                AutoBind<ECustomInputCode, bool>(CommonUtils.Event(index, "DeviceBtn"), (_, pressed) => OnDeviceBtn(index, pressed));
                Model.EventManager.Bind<Vector3, float, int, float, float>(CommonUtils.Event(index, "FlyMoneyParticles"),
                    (from, flyTime, count, interval, scale) => FlyMoneyParticles(index, from, flyTime, count, interval, scale));
            }
        }

        private void AnimateBalanceOffset(BalanceOffsetStorage balanceOffsets, int place, EPiggyBalanceReason reason, long value, float delay, float animTime)
        {
            // Tracks what has already been applied, so each step adds only the difference. For a
            // value of 100, progress steps of 0.25, 0.6 and 1 add 25, 35 and 40, totalling exactly
            // 100 with no rounding drift.
            var applied = 0L;
            EasingPath.EasingLinear(CreateNewPath().Wait(delay), animTime, 0f, 1f, progress =>
            {
                var target = (long)Math.Round(value * (double)progress);
                balanceOffsets.ChangeBalanceOffset(reason, target - applied, place, false);
                applied = target;
            });
        }

        private void OnDeviceBtn(int place, bool pressed)
        {
            // Only presses send a hit; releases are ignored.
            if (!pressed)
            {
                return;
            }

            var hit = new MwPiggyRequest { HitPlace = place, Bet = Model.GetLong("BetDefault"), RequestJackpotsInfo = true };
            // Subscribing is what starts the request and, through PiggyGameClient.Request, the
            // response handling; errors are only logged as warnings.
            _client.Request(hit, new MwRequest { PlayersCount = new PPlayersCount { PlayerCount = (uint)_playersCount } })
                .Subscribe(_ => { }, err => Log.Warn(err.Message));
        }

        private void FlyMoneyParticles(int place, Vector3 from, float flyTime, int count, float interval, float scale)
        {
            var anchor = Model.Get<Transform>(CommonUtils.Field(place, "BalanceAnchor"));
            // Unity's implicit bool is false for a missing or destroyed anchor, so no particles
            // fly in that case.
            if (anchor)
            {
                _moneyParticles.CollectAnimated(from, anchor.position, _particlesContainer, flyTime, count, interval, scale);
            }
        }

        private void OnGameEvent(MwGameEvent ev)
        {
            // Only jackpot and global jackpot events raise the place's JackpotShow flag.
            if (ev.Type != EGameEventType.Jackpot && ev.Type != EGameEventType.GlobalJackpot)
            {
                return;
            }

            var field = CommonUtils.Field(ev.Place, "JackpotShow");
            Model.Set(field, true);
            // The reset to false is handed to AddOne with JackpotShowTime, which is 2.5 seconds.
            AddOne(() => Model.Set(field, false), JackpotShowTime);
        }

        private void UpdateThis()
        {
            // The null check covers frames before Start has created the updater.
            _gameUpdater?.DoUpdate(Time.deltaTime);
        }

        private void DestroyThis()
        {
            _gameUpdater?.Dispose();
        }
    }
}
