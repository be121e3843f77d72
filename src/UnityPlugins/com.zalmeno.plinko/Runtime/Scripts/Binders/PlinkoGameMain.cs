/*
 * Drives a Plinko screen. On awake it installs a fresh SimpleModel holding the logic, the nail
 * lookup and the dropped-ball list. On start it binds model events, builds a Play/FreeGames state
 * machine and asks the server for goals. Each drop press sends the bet and turns the reply into
 * DropData, which it stores in the model for the ball views. A bonus drop queues free drops and,
 * once its ball leaves the dropped list, switches the machine to FreeGames. Every reply passes
 * through ResponseHandle to refresh the balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Views.Balls;
using SolreTec.Plinko.Views.GridObjects;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Plinko
{
    public class PlinkoGameMain : MonoBehaviourTool, IGameClientHandler
    {
        [SerializeField] private PlinkoGameLogic _logic;
        [SerializeField] private Transform _grid;
        [SerializeField] private Button _dropButton;
        [SerializeField] private TextMeshProUGUI _messageText;
        [SerializeField] private long _bet = 100;

        private IGameClientMainRequester _client;
        private IDisposable _request;
        private readonly List<DropData> _bonuses = new List<DropData>();

        public MiddlewareConverter Converter { get; } = new MiddlewareConverter();

        public PlinkoGameMain()
        {
            AddAwake(AwakeThis);
            AddStart(StartThis);
            AddDestroy(DestroyThis);
        }

        private void AwakeThis()
        {
            Settings.Model = new SimpleModel();
            Model.Set("GameLogicInstance", _logic);
            // Nails are keyed by Position, including inactive ones. ToDictionary throws if two
            // nails share a position.
            Model.Set("NailDictionary", _grid.GetComponentsInChildren<GridNail>(true).ToDictionary(nail => nail.Position));
            Model.Set("DroppedBallsList", new List<PlinkoBall>());
        }

        private void StartThis()
        {
            Model.EventManager.Bind<bool>(Constants.OnChanged(Constants.BtnEnable("Drop")), EnableDrop);
            Model.EventManager.Bind<List<PlinkoBall>>("OnDroppedBallsListChanged", BallsChanged);
            _dropButton.onClick.AddListener(Drop);

            Settings.Fsm = new FSM { Name = "PLINKO" };
            Settings.Fsm.Add(new SPlinkoPlay());
            Settings.Fsm.Add(new SPlinkoFreeGames());
            // Entering Play sets the Drop flag true, which reaches EnableDrop because the binding
            // above is already in place.
            Settings.Fsm.Start("Play");

            _client = GlobalModelFields.MainGameClient;
            _client.ClientHandler = this;
            // This first request carries no drop and is used only to receive the goals.
            Send(new PPlinkoRequest(), ApplyGoals);
        }

        private void EnableDrop(bool enable)
        {
            _dropButton.interactable = enable;
        }

        private void Drop()
        {
            _messageText.text = "";
            Send(new PPlinkoRequest { Drop = true, Bet = _bet }, ApplyDrop);
        }

        private void Send(PPlinkoRequest request, Action<PPlinkoResponse> apply)
        {
            // Each send replaces _request, so only the latest subscription is disposed on destroy.
            // Replies are handled on the main thread, and the balance is updated before the
            // callback reads res.Plinko.
            _request = _client.Request(new MwRequest { Module = PModule.Plinko, Plinko = request })
                .ObserveOnMainThread()
                .Subscribe(res =>
                {
                    ResponseHandle(res);
                    apply(res.Plinko);
                }, err => _messageText.text = err.Message);
        }

        public void ResponseHandle(MwResponse response)
        {
            // Only the first balance entry is shown. An empty list leaves Balance unchanged.
            if (response.Balances.Count > 0)
            {
                Model.Set("Balance", response.Balances[0].Value);
            }
        }

        private void ApplyGoals(PPlinkoResponse res)
        {
            _logic.ReceiveNewGoals(res.Goals);
            Model.EventManager.Invoke("RedrawGates");
        }

        private void ApplyDrop(PPlinkoResponse res)
        {
            var data = new DropData { TargetKF = (ulong)res.Drop.Kf, WinAmount = (ulong)res.Drop.Win, Bonus = res.Drop.Bonus };
            // Bonus takes priority. Otherwise a nonzero Kf counts as a win, so Kf 0 is Lose.
            data.State = data.Bonus ? DropData.BallTypes.Bonus : data.TargetKF > 0 ? DropData.BallTypes.Win : DropData.BallTypes.Lose;
            if (data.Bonus)
            {
                // Free drops are always marked Win with their own gate, even when their Kf is
                // zero.
                var freeDrops = new Queue<DropData>(res.FreeDrops.Select(free => new DropData
                {
                    TargetKF = (ulong)free.Kf,
                    WinAmount = (ulong)free.Win,
                    TargetGateID = free.Gate,
                    FreeBall = true,
                    State = DropData.BallTypes.Win
                }));
                data.BonusInfo = new BonusData { FreeDrops = freeDrops.Count, WinAmount = (ulong)res.FreeDrops.Sum(free => free.Win) };
                // New free drops are appended to any queue still waiting. A new queue object is
                // stored so that Set sees a changed value.
                Model.Set("FreeGamesQueue", new Queue<DropData>(Model.Get("FreeGamesQueue", new Queue<DropData>()).Concat(freeDrops)));
                _bonuses.Add(data);
            }

            Model.Set("PlinkoBallDropData", data);
            // Fired after PlinkoBallDropData is set, so listeners read the new drop.
            Model.EventManager.Invoke(data.State == DropData.BallTypes.Lose ? "BetLose" : "BetWin");
        }

        private void BallsChanged(List<PlinkoBall> balls)
        {
            // A bonus whose DropData no ball still holds has finished falling. ToList lets the
            // loop remove entries from _bonuses. Each such bonus adds its free drop count to
            // FreeGamesDisplay and switches the machine to FreeGames.
            foreach (var bonus in _bonuses.Where(bonus => balls.All(ball => ball.DropData != bonus)).ToList())
            {
                Model.Set("FreeGamesDisplay", Model.GetInt("FreeGamesDisplay") + bonus.BonusInfo.FreeDrops);
                _bonuses.Remove(bonus);
                Settings.Fsm.Change("FreeGames");
            }
        }

        private void DestroyThis()
        {
            _request?.Dispose();
            Model.EventManager.UnBind<bool>(Constants.OnChanged(Constants.BtnEnable("Drop")), EnableDrop);
            Model.EventManager.UnBind<List<PlinkoBall>>("OnDroppedBallsListChanged", BallsChanged);
        }
    }
}
