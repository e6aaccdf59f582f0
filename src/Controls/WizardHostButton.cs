/*
 * Identifies a wizard host's Back, Next and Cancel buttons.
 */
namespace Allemex.Controls {
    public enum WizardHostButton {
        Back,
        Next,
        Cancel
    }
}
