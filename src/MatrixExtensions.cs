using System;
using System.Globalization;
using UnityEngine;

/// <summary>Reads back the transform matrices that the level files store as text.</summary>
public static class MatrixExtensions
{
	/// <summary>Parses the 16 whitespace-separated numbers of Matrix4x4.ToString(), row by row.</summary>
	public static Matrix4x4 GetMatrix(string text)
	{
		string[] parts = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		Matrix4x4 m = new Matrix4x4();
		for (int i = 0; i < 16; i++)
			m[i / 4, i % 4] = float.Parse(parts[i], CultureInfo.InvariantCulture);
		return m;
	}

	public static Vector3 ExtractPosition(this Matrix4x4 m)
	{
		return new Vector3(m.m03, m.m13, m.m23);
	}

	public static Quaternion ExtractRotation(this Matrix4x4 m)
	{
		return Quaternion.LookRotation(new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21));
	}
}
