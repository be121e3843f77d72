/*
 * Lobby state for editing the player name. Entering copies the stored PlayerName from the global
 * model into InputName and opens the window, and each input event overwrites InputName.
 * ConfirmName validates and saves the trimmed name, while Back leaves without saving; both go to
 * ChangeNameBackState.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools.Internal;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class SChangeNameLobbyM : BaseStateLobbyM
    {
        private const int MaxNameLength = 16;

        public override string StateName => "ChangeName";

        public SChangeNameLobbyM()
        {
            AddEnter(Enter);
            AddExit(Exit);
            Bind<string>("OnBtn", OnBtn);
            Bind<string>("OnInputName", OnInputName);
        }

        private void Enter()
        {
            Model.Set("InputName", Settings.GlobalModel.GetString("PlayerName"));
            Model.Set("WindowChangeName", true);
        }

        private void OnInputName(string text)
        {
            Model.Set("InputName", text);
        }

        private void OnBtn(string btn)
        {
            switch (btn)
            {
                case "ConfirmName":
                    var name = Model.GetString("InputName", "").Trim();
                    // The trimmed length must be 1 to 16. For example, "   " trims to empty and
                    // fails, and so does a 17-character name. On failure only the error text is
                    // set, and the window stays open.
                    if (name.Length == 0 || name.Length > MaxNameLength)
                    {
                        Model.Set("ErrorInputMessage", Text.Get("app.rocket_mobile.lobby.errors.incorrect_name", MaxNameLength));
                        return;
                    }
                    Settings.GlobalModel.Set("PlayerName", name);
                    DataSaver.Save(name, "PlayerName", false);
                    Back();
                    break;
                case "Back":
                    Back();
                    break;
            }
        }

        private void Back()
        {
            Parent.Change(Model.GetString("ChangeNameBackState", GetFirstState()));
        }

        private void Exit()
        {
            // Clearing the error on exit keeps an old message from appearing the next time the
            // window opens.
            Model.Set("ErrorInputMessage", "");
            Model.Set("WindowChangeName", false);
        }
    }
}
