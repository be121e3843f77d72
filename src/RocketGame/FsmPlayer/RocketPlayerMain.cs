/*
 * Unity component that creates one player FSM per configured player, numbered from 1. For each
 * player it installs a balance-offset storage that is refreshed whenever that player's BalanceReal
 * changes, and stores the FSM under its own field. The full list is stored as playerfsms, which
 * the main states use to forward buttons. The FSMs start in Init only after all are registered,
 * and each is updated every frame.
 */
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common.GameComponents.BalanceOffsetLogic;
using UnityEngine;

namespace RocketGame.FsmPlayer
{
    public class RocketPlayerMain : Binder
    {
        [SerializeField] private int _playersCount = 1;

        private readonly List<FSM> _fsms = new List<FSM>();

        public RocketPlayerMain()
        {
            AddUpdate(UpdateThis);
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            for (var i = 1; i <= _playersCount; i++)
            {
                var storage = new BalanceOffsetStorage(Model);
                // A copy made per iteration so the change callback refreshes the right player
                // rather than the final loop value.
                var index = i;
                Model.Set(CommonUtils.FieldBalance(index, "BalanceOffsetStorage"), storage);
                AutoBind(Constants.OnChanged(CommonUtils.Field(index, "BalanceReal")), () => storage.Refresh(index));

                var fsm = CreatePlayerFsm(index);
                fsm.Name = $"Player{index}";
                Model.Set(CommonUtils.Field(index, "PlayerFsm"), fsm);
                _fsms.Add(fsm);
            }

            Model.Set("playerfsms", _fsms);
            _fsms.ForEach(fsm => fsm.Start("Init"));
        }

        protected virtual FSM CreatePlayerFsm(int playerIndex)
        {
            var fsm = new FSM();
            fsm.Add(new SPRocketInit(playerIndex, Model));
            fsm.Add(new SPRocketReady(playerIndex, Model));
            fsm.Add(new SPRocketBet(playerIndex, Model));
            fsm.Add(new SPRocketPlay(playerIndex, Model));
            fsm.Add(new SPRocketWait(playerIndex, Model));
            return fsm;
        }

        private void UpdateThis()
        {
            _fsms.ForEach(fsm => fsm.DoUpdate(Time.deltaTime));
        }
    }
}
