/*
 * Concrete main rocket states. Ready resets the multiplier text to 1.00. Play shows the live
 * multiplier and moves to Lose when the status becomes None, or to PlayTurbo once Kf reaches 200.
 * PlayTurbo behaves like Play but doesn't switch again, and Lose wraps the last multiplier text in
 * the crashed message.
 */
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Translation;
using RocketGame.FsmMain;
using SolreTec.Common.Internal.Middleware;
using SolreTec.RocketGame.InternalRocket;
using ZalmeNo.Internal.Proto.Stellar;

namespace RocketGame
{
    public class SRocketReady : ARocketMainState
    {
        public override string StateName => "Ready";

        public SRocketReady(DynamicModel model) : base(model)
        {
            AddEnter(() => Model.Set("KfText", Text.Get("app.rocket.kf", "1.00")));
        }
    }

    public class SRocketPlay : ARocketMainState
    {
        private const long TurboKf = 200;

        public override string StateName => "Play";

        public SRocketPlay(DynamicModel model) : base(model)
        {
        }

        protected override void OnStateTick(MwGameState state)
        {
            var kf = ((MwRocketState)state).Kf;
            // Kf is in hundredths, so 250 becomes 2.50. The invariant culture keeps the decimal
            // separator a dot.
            Model.Set("KfText", Text.Get("app.rocket.kf", (kf / 100m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
            if (state.Status == PEventGameState.None)
            {
                Parent.Change("Lose");
                return;
            }

            // The StateName check stops PlayTurbo, which inherits this method, from changing into
            // itself.
            if (kf >= TurboKf && StateName == "Play")
            {
                Parent.Change("PlayTurbo");
            }
        }
    }

    public class SRocketPlayTurbo : SRocketPlay
    {
        public override string StateName => "PlayTurbo";

        public SRocketPlayTurbo(DynamicModel model) : base(model)
        {
        }
    }

    public class SRocketLose : ARocketMainState
    {
        public override string StateName => "Lose";

        public SRocketLose(DynamicModel model) : base(model)
        {
            AddEnter(() => Model.Set("KfText", Text.Get("app.rocket.crashed", Model.GetString("KfText"))));
        }
    }
}
