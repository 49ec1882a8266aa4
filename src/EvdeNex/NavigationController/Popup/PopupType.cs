/*
 * Lists the kinds of popup screen, each with a fixed integer value from 0 to 11, so reordering the
 * names keeps their values.
 */
namespace EvdeNex.NavigationController.Popup
{
    public enum PopupType
    {
        /// <summary>
        /// WaitingScreen is 0, so it is the value of any PopupType field that was never assigned.
        /// </summary>
        WaitingScreen              = 0,
        Win                        = 1,
        InfinitGameOver            = 2,
        OneButtonSimple            = 3,
        TwoButtonSimple            = 4,
        MainMenu                   = 5,
        Pause                      = 6,
        ControlSettings            = 7,
        ShareScreen                = 8,
        TimeGameOver               = 9,
        CharacterSelection          = 10,
        Scoreboard                  = 11,
    }
}
