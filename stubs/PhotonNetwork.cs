// Stand-in for Photon's PhotonNetwork: the game's server is not rebuilt, so a session is only a
// flag, and a level loads as a scene.
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
	public static bool connected;
	public static bool offlineMode;

	public static void Disconnect() => connected = false;
	public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
}
