// Stand-in for the Unity engine (not the engine itself): terrains and their data (heights, splat
// weights four to an alphamap texture, detail layers, tree instances), with the members this project calls.
using System;

namespace UnityEngine
{
	public class SplatPrototype {}
	public class DetailPrototype {}
	public class TreePrototype {}

	public struct TreeInstance
	{
		public Vector3 position;
		public float widthScale, heightScale;
		public Color color, lightmapColor;
		public int prototypeIndex;
	}

	public class Terrain : Component
	{
		public TerrainData terrainData;
	}

	public class TerrainData : Object
	{
		float[,] heights = new float[33, 33];
		int alphamap_resolution = 32;
		SplatPrototype[] splats = new SplatPrototype[0];
		Texture2D[] alphamaps = new Texture2D[0];
		DetailPrototype[] details = new DetailPrototype[0];
		int[][,] detail_layers = new int[0][,];
		public int detailResolution { get; private set; } = 32;
		public Vector3 size = new Vector3(1000, 600, 1000);
		public TreePrototype[] treePrototypes = new TreePrototype[0];
		public TreeInstance[] treeInstances = new TreeInstance[0];

		/// <summary>
		/// Takes any value and clears the heights, while Unity rounds the resolution to a power of
		/// two plus one.
		/// </summary>
		public int heightmapResolution { get { return heights.GetLength(0); } set { heights = new float[value, value]; } }
		public int alphamapResolution { get { return alphamap_resolution; } set { alphamap_resolution = value; SetSplats(splats); } }
		public SplatPrototype[] splatPrototypes { get { return splats; } set { SetSplats(value); } }
		public Texture2D[] alphamapTextures { get { return alphamaps; } }

		public DetailPrototype[] detailPrototypes
		{
			get { return details; }
			set
			{
				details = value;
				detail_layers = new int[value.Length][,];
				for (int i = 0; i < value.Length; i++) detail_layers[i] = new int[detailResolution, detailResolution];
			}
		}

		// New splat weights start with the whole weight on the first splat.
		void SetSplats(SplatPrototype[] value)
		{
			splats = value;
			alphamaps = new Texture2D[(value.Length + 3)/4];
			for (int i = 0; i < alphamaps.Length; i++) alphamaps[i] = new Texture2D(alphamap_resolution, alphamap_resolution);
			if (alphamaps.Length == 0) return;
			Color[] first = new Color[alphamap_resolution*alphamap_resolution];
			Array.Fill(first, new Color(1, 0, 0, 0));
			alphamaps[0].SetPixels(first);
		}

		public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
		{
			// resolutionPerPatch is ignored, where Unity uses it as the detail patch size, and
			// every detail layer is recreated empty at the new resolution.
			this.detailResolution = detailResolution;
			detailPrototypes = details;
		}

		public float GetHeight(int x, int y)
		{
			int last = heightmapResolution - 1;
			return heights[Math.Clamp(y, 0, last), Math.Clamp(x, 0, last)]*size.y;
		}

		public float GetInterpolatedHeight(float x, float y)
		{
			int last = heightmapResolution - 1;
			float fx = Math.Clamp(x, 0, 1)*last, fy = Math.Clamp(y, 0, 1)*last;
			int x0 = Math.Min((int) fx, last - 1), y0 = Math.Min((int) fy, last - 1);
			float tx = fx - x0, ty = fy - y0;
			float bottom = heights[y0, x0]*(1 - tx) + heights[y0, x0 + 1]*tx;
			float top = heights[y0 + 1, x0]*(1 - tx) + heights[y0 + 1, x0 + 1]*tx;
			return (bottom*(1 - ty) + top*ty)*size.y;
		}

		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float d = 1f/(heightmapResolution - 1);
			float slope_x = (GetInterpolatedHeight(x + d, y) - GetInterpolatedHeight(x - d, y))/(2*d*size.x);
			float slope_z = (GetInterpolatedHeight(x, y + d) - GetInterpolatedHeight(x, y - d))/(2*d*size.z);
			Vector3 normal = new Vector3(-slope_x, 1, -slope_z);
			normal.Normalize();
			return normal;
		}

		public void SetHeights(int xBase, int yBase, float[,] values)
		{
			for (int y = 0; y < values.GetLength(0); y++)
				for (int x = 0; x < values.GetLength(1); x++) heights[yBase + y, xBase + x] = values[y, x];
		}

		public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
		{
			int[,] values = new int[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) values[y, x] = detail_layers[layer][yBase + y, xBase + x];
			return values;
		}

		public void SetDetailLayer(int xBase, int yBase, int layer, int[,] values)
		{
			for (int y = 0; y < values.GetLength(0); y++)
				for (int x = 0; x < values.GetLength(1); x++) detail_layers[layer][yBase + y, xBase + x] = values[y, x];
		}
	}
}
