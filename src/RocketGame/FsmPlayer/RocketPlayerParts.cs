/*
 * Small per-player views over the shared model. Each one keys its fields by player index through
 * CommonUtils, so several players can share one model. Cash covers bet, real balance and the
 * offset storage; Rocket covers the shared game state and the player's status and bet; Web drives
 * the main and bet-size buttons; Stats holds a per-player logger; AutoPlayData carries the
 * auto-take multiplier.
 */
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using RocketGame.Game;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using SolreTec.RocketGame.InternalRocket;

namespace RocketGame.FsmPlayer
{
    public class RocketPlayerCash
    {
        private readonly int _index;
        private readonly DynamicModel _model;

        public RocketPlayerCash(int index, DynamicModel model)
        {
            _index = index;
            _model = model;
        }

        public long Bet
        {
            get => _model.GetLong(CommonUtils.Field(_index, "Bet"));
            set => _model.Set(CommonUtils.Field(_index, "Bet"), value);
        }

        public long BalanceReal => _model.GetLong(CommonUtils.Field(_index, "BalanceReal"));

        public BalanceOffsetStorage BalanceOffsetStorage =>
            _model.Get<BalanceOffsetStorage>(CommonUtils.FieldBalance(_index, "BalanceOffsetStorage"));
    }

    public class RocketPlayerRocket
    {
        private readonly int _index;
        private readonly DynamicModel _model;

        public RocketPlayerRocket(int index, DynamicModel model)
        {
            _index = index;
            _model = model;
        }

        /// <summary>
        /// State is shared by all players, not kept per player. Its default argument is a new empty
        /// MwRocketState.
        /// </summary>
        public MwRocketState State => _model.Get("State", new MwRocketState());

        public EPilotPlayerStateType Status
        {
            // Status defaults to Empty for a player that has no status yet.
            get => _model.Get(CommonUtils.Field(_index, "Status"), EPilotPlayerStateType.Empty);
            set => _model.Set(CommonUtils.Field(_index, "Status"), value);
        }

        public MwBet PilotBet
        {
            get => _model.Get<MwBet>(CommonUtils.Field(_index, "PilotBet"));
            set => _model.Set(CommonUtils.Field(_index, "PilotBet"), value);
        }
    }

    public class RocketPlayerWeb
    {
        private readonly int _index;
        private readonly DynamicModel _model;
        private readonly RocketPlayerCash _cash;

        public RocketPlayerWeb(int index, DynamicModel model, RocketPlayerCash cash)
        {
            _index = index;
            _model = model;
            _cash = cash;
        }

        public bool IsNextRoundAutoBet
        {
            get => _model.GetBool(CommonUtils.Field(_index, "IsNextRoundAutoBet"));
            set => _model.Set(CommonUtils.Field(_index, "IsNextRoundAutoBet"), value);
        }

        public void SetMainButtonText(string text)
        {
            // MainButtonText and the button-enable keys are not keyed by player, so with several
            // players the last writer wins.
            _model.Set("MainButtonText", text);
        }

        public void SetActiveMainButton(bool active)
        {
            _model.Set(Constants.BtnEnable("MainButton"), active);
        }

        public void UpdateMainButtonAvailable()
        {
            // The main button is enabled only when the real balance covers the current bet; for
            // example, a balance of 50 with a bet of 100 disables it.
            SetActiveMainButton(_cash.BalanceReal >= _cash.Bet);
        }

        public void UpdateBetButtonsAvailable()
        {
            var index = _model.GetInt(CommonUtils.Field(_index, "BetIndex"));
            // BetUp is enabled below the last index of SPRocketReady.Bets, and BetDown above 0.
            // With seven bets, index 6 disables BetUp and index 0 disables BetDown.
            _model.Set(Constants.BtnEnable("BetUp"), index < SPRocketReady.Bets.Length - 1);
            _model.Set(Constants.BtnEnable("BetDown"), index > 0);
        }

        public void DisableBetButtonsAvailable()
        {
            _model.Set(Constants.BtnEnable("BetUp"), false);
            _model.Set(Constants.BtnEnable("BetDown"), false);
        }
    }

    public class RocketPlayerStats
    {
        public RocketPlayerStats(int index)
        {
            Log = LogManager.GetLogger($"Player{index}");
        }

        public ILog Log { get; }
    }

    public class AutoPlayData
    {
        public long TakeKf { get; set; }
    }
}
