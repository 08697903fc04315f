using System;

namespace PhysXManaged
{
	/// <summary>
	/// Drawing helpers for the joint visualisation.
	/// </summary>
	internal static class VHelpers
	{
		const int CircleSegments = 12;

		static readonly VColorRef g_CylinderColor = new VColorRef { r = 0, g = 255, b = 255, a = 255 };

		public static unsafe void Line(IVRenderInterface* pRenderer, VVertex3f start, VVertex3f end, VColorRef color)
		{
			pRenderer->DrawLine(&start, &end, color);
		}

		/// <summary>
		/// A unit vector at right angles to the direction.
		/// </summary>
		public static VVertex3f Perpendicular(VVertex3f dir)
		{
			VVertex3f side = Math.Abs(dir.x) < Math.Abs(dir.y)
				? new VVertex3f { x = 0, y = dir.z, z = -dir.y }
				: new VVertex3f { x = -dir.z, y = 0, z = dir.x };
			float fLength = (float)Math.Sqrt(side.x * side.x + side.y * side.y + side.z * side.z);
			if (fLength == 0.0f)
				return new VVertex3f { x = 1, y = 0, z = 0 };
			return new VVertex3f { x = side.x / fLength, y = side.y / fLength, z = side.z / fLength };
		}

		/// <summary>
		/// A cylinder around the axis through the position: a circle of the given width at each end
		/// of a length of one width, and lines joining the two circles.
		/// </summary>
		public static unsafe void VisProjectedCylinder(IVRenderInterface* pRenderer, VVertex3f* pPosition, VVertex3f* pDirection, float fWidth)
		{
			VVertex3f dir = *pDirection;
			float fLength = (float)Math.Sqrt(dir.x * dir.x + dir.y * dir.y + dir.z * dir.z);
			if (fLength > 0.0f)
				dir = new VVertex3f { x = dir.x / fLength, y = dir.y / fLength, z = dir.z / fLength };
			VVertex3f u = Perpendicular(dir);
			VVertex3f v = new VVertex3f { x = dir.y * u.z - dir.z * u.y, y = dir.z * u.x - dir.x * u.z, z = dir.x * u.y - dir.y * u.x };
			float fRadius = 0.5f * fWidth;

			VVertex3f[] previous = new VVertex3f[2];
			for (int i = 0; i <= CircleSegments; i++)
			{
				double fAngle = 2.0 * Math.PI * i / CircleSegments;
				float c = (float)Math.Cos(fAngle) * fRadius, s = (float)Math.Sin(fAngle) * fRadius;
				VVertex3f[] current = new VVertex3f[2];
				for (int end = 0; end < 2; end++)
				{
					float fAlong = (end == 0 ? -fRadius : fRadius);
					current[end] = new VVertex3f
					{
						x = pPosition->x + dir.x * fAlong + u.x * c + v.x * s,
						y = pPosition->y + dir.y * fAlong + u.y * c + v.y * s,
						z = pPosition->z + dir.z * fAlong + u.z * c + v.z * s,
					};
					if (i > 0)
						Line(pRenderer, previous[end], current[end], g_CylinderColor);
				}
				if (i % (CircleSegments / 4) == 0 && i < CircleSegments)
					Line(pRenderer, current[0], current[1], g_CylinderColor);
				previous = current;
			}
		}
	}
}
