/*
 * Declares an empty Flashing class whose constructor does nothing.
 */
namespace BidentifieR100
{
    public class Flashing
    {

        public Flashing()
        {
        }
    }
}
