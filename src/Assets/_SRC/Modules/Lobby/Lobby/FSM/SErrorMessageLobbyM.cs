/*
 * Generic error dialog state. Ok or Close goes to the state named in ErrorNextState, with
 * GetFirstState() as the default argument. Exit nulls ErrorNextState so a later error that names
 * no target doesn't reuse an old one.
 */
namespace SolreTec.RocketGameMobile.Lobby
{
    public class SErrorMessageLobbyM : BaseStateLobbyM
    {
        public override string StateName => "ErrorMessage";

        public SErrorMessageLobbyM()
        {
            AddEnter(Enter);
            AddExit(Exit);
            Bind<string>("OnBtn", OnBtn);
        }

        private void Enter()
        {
            Model.Set("WindowError", true);
        }

        private void OnBtn(string btn)
        {
            if (btn == "Ok" || btn == "Close")
            {
                Parent.Change(Model.GetString("ErrorNextState", GetFirstState()));
            }
        }

        private void Exit()
        {
            Model.Set("WindowError", false);
            Model.Set("ErrorNextState", null);
        }
    }
}
