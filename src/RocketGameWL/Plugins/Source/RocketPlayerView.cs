/*
 * Three indexed view pieces for a rocket player slot. One is a jackpot text fed by game events,
 * one is a win text read from the slot's PilotBet, and one plays or stops an animation as the
 * slot's auto-settings window closes or opens.
 */
using System;
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketGame.Game;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameWL
{
    public class WlRocketPlayerJpText : Binder, IIndexed
    {
        public int Index { get; set; }

        [SerializeField] private TMP_Text _jpText;
        
        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind<MwGameEvent>("OnGameEvent", OnGameEvent);
        }

        /// <summary>
        /// A global jackpot is shown only when it is for this place and its token equals the local
        /// token service's token. A plain jackpot needs only a matching place. Both write the same
        /// localized text, and any other event leaves the previous text.
        /// </summary>
        private void OnGameEvent(MwGameEvent ev)
        {
            if(ev.Type == SolreTec.Common.GameComponents.GameEvent.EGameEventType.GlobalJackpot && 
               ev.Place == Index &&
               ev.Token.Equals(GlobalModelFields.Services.TokenService.Token)
               )
            {
                _jpText.text = Text.Get("app.rocket_web.buttons.jp", GameUtils.FormatValue(ev.Amount));
            }
            
            if(ev.Type == SolreTec.Common.GameComponents.GameEvent.EGameEventType.Jackpot && 
               ev.Place == Index)
            {
                _jpText.text = Text.Get("app.rocket_web.buttons.jp", GameUtils.FormatValue(ev.Amount));
            }
        }
    }

    public class WlRocketPlayerWinText : AIndexedBinder
    {
        [SerializeField] private TMP_Text _text;

        public WlRocketPlayerWinText()
        {
            AddEnable(OnPilotBetChanged);
        }

        protected override void Bind()
        {
            base.Bind();
            
            Model.EventManager.Bind(Index.Field("PilotBet").OnChanged(), OnPilotBetChanged);
            OnPilotBetChanged();
        }
        
        protected override void Unbind()
        {
            base.Unbind();

            Model.EventManager.UnBind(Index.Field("PilotBet").OnChanged(), OnPilotBetChanged);
        }

        private void OnPilotBetChanged()
        {
            // A missing PilotBet value shows a win of 0.
            var win = Model.Get<MwBet>(Index.Field("PilotBet"))?.Win ?? 0;
            
            _text.text = Text.Get("app.rocket_web.buttons.win", GameUtils.FormatValue(win));
        }
    }
    
    public class RocketPlayerAutoTopPanelEnabler : AIndexedBinder
    {
        [SerializeField] private AxAnim _openCloseAnim;

        /// <summary>
        /// Starts true, so the first unforced check that finds the window closed plays the
        /// animation.
        /// </summary>
        private bool _wasOpened = true;
        
        public RocketPlayerAutoTopPanelEnabler()
        {
            AddEnable(OnAutoSettingsWindowChanged);
        }

        protected override void Bind()
        {
            base.Bind();
            
            Model.EventManager.Bind(Index.Field("AutoSettingsWindow").OnChanged(), OnAutoSettingsWindowChanged);
            
            // Forced on bind so the animation matches the current value even when it equals the
            // remembered one.
            OnAutoSettingsWindowChanged(true);
        }
        
        protected override void Unbind()
        {
            base.Unbind();

            Model.EventManager.UnBind(Index.Field("AutoSettingsWindow").OnChanged(), OnAutoSettingsWindowChanged);
        }

        private void OnAutoSettingsWindowChanged()
        {
            OnAutoSettingsWindowChanged(false);
        }

        /// <summary>
        /// Unless forced, acts only on transitions: opening stops the animation and closing plays
        /// it. For example, open, close, close gives Stop, then Play, then nothing for the repeat.
        /// </summary>
        private void OnAutoSettingsWindowChanged(bool force)
        {
            var opened = Model.GetBool(Index.Field("AutoSettingsWindow"), false);
            if (opened)
            {
                if (force || !_wasOpened)
                {
                    _openCloseAnim.Stop();
                }
            }
            if (!opened)
            {
                if (force || _wasOpened)
                {
                    _openCloseAnim.Play();
                }
            }

            _wasOpened = opened;
        }
    }
}
