using UnityEngine;

public class CommonFunctions : Singleton<CommonFunctions> {
	// Signed angle in degrees about the up axis that turns "to" onto "from"
	public float CalculateVectorAngle( Vector3 from, Vector3 to ) {
		return Mathf.Atan2( Vector3.Cross( to, from ).y, Vector3.Dot( to, from ) ) * Mathf.Rad2Deg;
	}
}
