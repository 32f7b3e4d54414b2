using UnityEngine;

public class GraphicUtils {

	//Check if renderer is Direct3D
	public static bool IsDirect3D
	{
		get{
			bool ret = true;
			
			// Matches device version strings that begin with "Direct". The comparison is
			// case-sensitive.
			bool isD3D = SystemInfo.graphicsDeviceVersion.StartsWith("Direct") == ret;
			
			
			return isD3D;
		}
		
	}


}
