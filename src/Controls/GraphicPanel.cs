namespace Allemex.Controls {
}
