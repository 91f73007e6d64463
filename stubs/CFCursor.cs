// Stand-in for ControlFreak2's CFCursor: the cursor state, with no device behind it.
using UnityEngine;

namespace ControlFreak2
{
	public static class CFCursor
	{
		public static CursorLockMode lockState;
		public static bool visible;
	}
}
