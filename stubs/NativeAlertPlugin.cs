// Stands in for the NativeAlertPlugin native-alert library. The scripts only import its namespace
// (gameController.2.cs) and call nothing from it; a namespace reaches another assembly only through
// a type in it, so it holds one empty class.
namespace NativeAlertPlugin {
	public static class NativeAlert {
	}
}
