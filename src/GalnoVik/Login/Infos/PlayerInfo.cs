/*
 * Holds the player identifier that a login response carries.
 */
using GalnoVik.Login.Ids;

namespace GalnoVik.Login.Infos
{
    public class PlayerInfo
    {
        public PlayerId Id { get; set; }

        public PlayerInfo()
        {
        }
    }
}
