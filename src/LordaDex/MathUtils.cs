using UnityEngine;

namespace LordaDex
{
	public class MathUtils
	{
		/**
		* Calculate the signed angle between v1 and v2 (v1 and v2 and n must all be in the same coordinates - e.g. world space or relative to one of their parents).
		*/
		static public float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
		{
			// Result lies in [-180, 180] and its sign follows n. Example: v1 right, v2 forward, n
			// up gives -90.
			return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)),
			                   Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
		}
		
		/**
		* Clamps an angle to be between (-180; 180)
		*/
		static public float AngleClamp(float angle)
		{ 
			while(angle < -180f) angle += 360f;
			while(angle > 180f) angle -= 360f;
			
			// Both bounds are kept: 180 and -180 come back unchanged. Example: 190 becomes -170.
			return angle;
		}
		
		/**
		* Clamps an angle to be between (0, 360)
		*/
		static public float AngleClampZero(float angle)
		{
			while (angle < 0f) angle += 360f; 
			while (angle > 360f) angle -= 360f; 
			
			// 0 and 360 both come back unchanged. Example: -30 becomes 330.
			return angle;
		}
		
		/**
		* Return the position of point after rotation by pivot and angle around axis.
		*/
		static public Vector3 RotateAround(Vector3 point, Vector3 pivot, Vector3 axis, float angle)
		{
			// Offset from the pivot so the turn happens around it, not the origin. Example: point
			// (2,0,0), pivot (1,0,0), 90 degrees about up gives (1,0,-1).
			Vector3 dir = point - pivot;
			dir = Quaternion.AngleAxis(angle, axis) * dir;
			
			return pivot + dir;
		}
		
		/**
		* Returns the intersection between the lines (p1,p2) and (p3,p4)
		*/
		static public bool LineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 intersection)
		{
			Vector3 S1 = p2 - p1;
			Vector3 S2 = p3 - p4;
			
			Vector3 C = p1 - p3;

			// X bounding box test
			float minX1 = 0;
			float maxX1 = 0;
			if (S1.x < 0)
			{
				minX1 = p2.x;
				maxX1 = p1.x;
			}
			else
			{
				maxX1 = p2.x;
				minX1 = p1.x;
			}
			if (S2.x > 0)
			{
				if (maxX1 < p4.x || p3.x < minX1)
				{
					return false;
				}
			}
			else
			{
				if (maxX1 < p3.x || p4.x < minX1)
				{
					return false;
				}
			}
			
			// Y bounding box test
			float minY1 = 0;
			float maxY1 = 0;
			if (S1.y < 0)
			{
				minY1 = p2.y;
				maxY1 = p1.y;
			}
			else
			{
				maxY1 = p2.y;
				minY1 = p1.y;
			}
			if (S2.y > 0)
			{
				if (maxY1 < p4.y || p3.y < minY1)
				{
					return false;
				}
			}
			else
			{
				if (maxY1 < p3.y || p4.y < minY1)
				{
					return false;
				}
			}
			
			float denom = S1.y * S2.x - S1.x * S2.y;
			float num = S2.y * C.x - S2.x * C.y;
			
			if (denom > 0)
			{
				if (num < 0 || num > denom)
				{
					return false;
				}
			}
			else
			{
				if (num > 0 || num < denom)
				{
					return false;
				}
			}
			
			num = S1.x * C.y - S1.y * C.x;
			
			if (denom > 0)
			{
				if (num < 0 || num > denom)
				{
					return false;
				}
			}
			else
			{
				if (num > 0 || num < denom)
				{
					return false;
				}
			}
			
			if (denom == 0)
			{
				return false;
			}
			
			// Recomputed because num was overwritten above; the point is p1 + S1 * num / denom.
			// intersection is written only on success.
			num = S2.y * C.x - S2.x * C.y;
			float offset = num * S1.x;
			intersection.x = p1.x + offset / denom;

			offset = num * S1.y;
			intersection.y = p1.y + offset / denom;

			return true;
		}
	
		/**
		* Project a 3d vector on a 2D plane.
		*/
		static public Vector2 Project2D(Vector3 dir)
		{
			// The y component is dropped, and z becomes the result's y.
			return new Vector2(dir.x, dir.z);
		}
	}
}
