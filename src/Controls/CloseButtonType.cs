/*
 * Three close-button kinds with fixed integer values: Cancel, Close and Finish.
 */
using System.Windows.Forms;

namespace Allemex.Controls {
    public enum CloseButtonType {
        Cancel=0,
        Close=1,
        Finish=2
    }
}
