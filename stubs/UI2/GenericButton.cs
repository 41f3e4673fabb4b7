// Stand-in for the maker's RalvoRo.UI2.GenericButton (UI library): a Button.
using UnityEngine.UI;

namespace RalvoRo.UI2
{
    public class GenericButton : Button
    {
    }
}
