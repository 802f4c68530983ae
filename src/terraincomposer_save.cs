/////////////////////////////////////////////////
///////////// terraincomposer_save.js ///////////
/////////////////////////////////////////////////

using System;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
	/// <summary>
	/// Maintains the list of terrain entries, converts between live scene references and stored
	/// names, and prepares a generation pass. terrain_reset_grass, erase_terrain and
	/// terrains_check_double edit entries in terrains, while set_references and restore_references
	/// form a pair: the first copies names from live terrains and objects, the second looks objects
	/// up again by those names. The color helpers sort each channel of a start/end pair before
	/// testing or interpolating. export_meshcapture projects mesh triangles from above and draws
	/// their edges with Line before exporting the texture. generate_begin checks and sizes
	/// per-terrain buffers, returns a negative code on the first problem, and on success calls
	/// generate_terrain_start.
	/// </summary>
	public virtual void terrain_reset_grass(terrain_class preterrain1, bool all)
	{
		// A zero-filled square array at detail resolution; writing it with SetDetailLayer clears a
		// detail layer. Without a terrain it starts as 0x0.
		int[,] grass = preterrain1.terrain ? new int[preterrain1.terrain.terrainData.detailResolution, preterrain1.terrain.terrainData.detailResolution] : new int[0, 0];
		int i;
		if (!all)
		{
			if (!preterrain1.terrain) return;
			for (i = 0; i < preterrain1.terrain.terrainData.detailPrototypes.Length; i++)
			{
				preterrain1.terrain.terrainData.SetDetailLayer(0, 0, i, grass);
			}
			preterrain1.color_terrain = new Color(0.5f, 0.5f, 1, 1);
		}
		else
		{
			for (int j = 0; j < terrains.Count; j++)
			{
				if (!terrains[j].terrain) continue;
				// Mathf.Sqrt(grass.Length) recovers the side of the square array, e.g. 512x512 has
				// length 262144, giving 512. The 0x0 start gives 0, so the first terrain always
				// reallocates, and later ones reuse the array while resolutions match.
				if (terrains[j].terrain.terrainData.detailResolution != Mathf.Sqrt(grass.Length)) grass = new int[terrains[j].terrain.terrainData.detailResolution, terrains[j].terrain.terrainData.detailResolution];
				for (i = 0; i < terrains[j].terrain.terrainData.detailPrototypes.Length; i++)
				{
					terrains[j].terrain.terrainData.SetDetailLayer(0, 0, i, grass);
				}
				terrains[j].color_terrain = new Color(0.5f, 0.5f, 1, 1);
			}
		}
	}

	/// <summary>
	/// Returns true when another entry already refers to the same Terrain, and clears
	/// preterrain.terrain as a side effect. Once cleared, the null check stops any further matches.
	/// </summary>
	public virtual bool terrains_check_double(terrain_class preterrain)
	{
		bool is_double = false;
		for (int i = 0; i < terrains.Count; i++) if (terrains[i].terrain == preterrain.terrain && preterrain.terrain != null && terrains[i] != preterrain)
			{
				preterrain.terrain = null;
				is_double = true;
			}
		return is_double;
	}

	/// <summary>
	/// The last remaining entry is replaced by an empty one rather than removed, so the list never
	/// becomes empty.
	/// </summary>
	public virtual void erase_terrain(int number)
	{
		if (terrains.Count > 1) terrains.RemoveAt(number);
		else terrains[number] = new terrain_class();
		// With one entry left, the tiling is reset to a single 1x1 tile at position 0,0.
		if (terrains.Count == 1)
		{
			terrains[0].tile_x = 0;
			terrains[0].tile_z = 0;
			terrains[0].tiles = new Vector2(1, 1);
		}
		set_smooth_tool_terrain_popup();
		set_terrain_text();
	}

	/// <summary>
	/// Rebinds references from names saved by set_references. Terrains are looked up whenever a
	/// name is stored, replacing any current reference. Objects and parents are only looked up when
	/// the reference is missing. A name with no match in the scene leaves the entry unchanged.
	/// </summary>
	public virtual void restore_references()
	{
		GameObject o = null;
		for (int i = 0; i < terrains.Count; i++)
		{
			if (terrains[i].name != string.Empty)
			{
				o = GameObject.Find(terrains[i].name);
				if (o) terrains[i].terrain = (Terrain)o.GetComponent(typeof(Terrain));
			}
		}
		for (int j = 0; j < prelayers.Count; j++)
		{
			for (int k = 0; k < prelayers[j].layer.Count; k++)
			{
				for (int l = 0; l < prelayers[j].layer[k].object_output.@object.Count; l++)
				{
					object_class o0 = prelayers[j].layer[k].object_output.@object[l];
					if (o0.name != string.Empty && !o0.object1) o0.object1 = GameObject.Find(o0.name);
					if (o0.parent_name != string.Empty && !o0.parent)
					{
						o = GameObject.Find(o0.parent_name);
						if (o) o0.parent = o.transform;
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the name of each live terrain, object and parent, so restore_references can find them
	/// again later.
	/// </summary>
	public virtual void set_references()
	{
		for (int i = 0; i < terrains.Count; i++)
			if (terrains[i].terrain) terrains[i].name = terrains[i].terrain.name;
		for (int j = 0; j < prelayers.Count; j++)
		{
			for (int k = 0; k < prelayers[j].layer.Count; k++)
			{
				for (int l = 0; l < prelayers[j].layer[k].object_output.@object.Count; l++)
				{
					object_class o = prelayers[j].layer[k].object_output.@object[l];
					if (o.object1) o.name = o.object1.name;
					if (o.parent) o.parent_name = o.parent.name;
				}
			}
		}
	}

	/// <summary>
	/// Returns where color lies between the two ends: 0 outside the sorted per-channel box,
	/// otherwise the summed channel offsets divided by the summed span. Example: start (0,0,0), end
	/// (1,1,0), color (0.5,0.25,0) gives 0.75 / 2 = 0.375. When the span is zero and the color
	/// matches, it returns 1.
	/// </summary>
	public virtual float calc_color_pos(Color color, Color color_start, Color color_end)
	{
		// Color is a struct, so a keeps the original start values for the swaps, and swapping the
		// parameters does not change the caller's colors.
		Color a = color_start;
		if (!(color_start.r <= color_end.r))
		{
			color_start.r = color_end.r;
			color_end.r = a.r;
		}
		if (!(color_start.g <= color_end.g))
		{
			color_start.g = color_end.g;
			color_end.g = a.g;
		}
		if (!(color_start.b <= color_end.b))
		{
			color_start.b = color_end.b;
			color_end.b = a.b;
		}
		Color color_diff = color_end - color_start;
		color -= color_start;
		if (color.r < 0 || color.g < 0 || !(color.b >= 0)) return 0;
		else if (color.r > color_diff.r || color.g > color_diff.g || !(color.b <= color_diff.b)) return 0;
		else
		{
			float divideby = color_diff.r + color_diff.g + color_diff.b;
			float value = color.r + color.g + color.b;
			return divideby == 0 ? 1 : value / divideby;
		}
	}

	/// <summary>
	/// This is an inclusive per-channel box test on r, g and b, with the ends sorted per channel
	/// first. Alpha is ignored.
	/// </summary>
	public virtual bool color_in_range(Color color, Color color_start, Color color_end)
	{
		Color a = color_start;
		if (!(color_start.r <= color_end.r))
		{
			color_start.r = color_end.r;
			color_end.r = a.r;
		}
		if (!(color_start.g <= color_end.g))
		{
			color_start.g = color_end.g;
			color_end.g = a.g;
		}
		if (!(color_start.b <= color_end.b))
		{
			color_start.b = color_end.b;
			color_end.b = a.b;
		}
		return !(color.r < color_start.r) && !(color.r > color_end.r) && !(color.g < color_start.g) &&
		       !(color.g > color_end.g) && !(color.b < color_start.b) && !(color.b > color_end.b);
	}

	/// <summary>
	/// A single random t drives all three channels, so the result lies on the straight line between
	/// the two colors, not anywhere in their box. Alpha stays 0 from new Color().
	/// </summary>
	public virtual Color random_color_from_range(Color color_start, Color color_end)
	{
		Color random_color = new Color();
		AnimationCurve r = AnimationCurve.Linear(0, color_start.r, 1, color_end.r);
		AnimationCurve g = AnimationCurve.Linear(0, color_start.g, 1, color_end.g);
		AnimationCurve b = AnimationCurve.Linear(0, color_start.b, 1, color_end.b);
		float rand = UnityEngine.Random.Range(0, 1f);
		random_color.r = r.Evaluate(rand);
		random_color.g = g.Evaluate(rand);
		random_color.b = b.Evaluate(rand);
		return random_color;
	}

	/// <summary>
	/// Scales 0..1 to 0..65535, truncates, and splits the result into byte_hi and byte_lo. Example:
	/// 0.5 gives 32767, so hi 127 and lo 255.
	/// </summary>
	public virtual void convert_16to8_bit(float value)
	{
		value *= 65535;
		ushort short_num = (ushort) value;
		byte_hi = short_num >> 8;
		byte_lo = short_num - (byte_hi << 8);
	}

	/// <summary>
	/// Scales by 8388608 and splits into three bytes. Example: 0.5 gives 4194304, so byte_hi2 64,
	/// byte_hi 0 and byte_lo 0.
	/// </summary>
	public virtual void convert_24to8_bit(float value)
	{
		value *= 8388608;
		uint num = (uint) value;
		byte_hi2 = (int) (num >> 16);
		// Subtraction binds tighter than the shift, so the top byte is removed before shifting
		// right by 8.
		byte_hi = (int) (num - (byte_hi2 << 16) >> 8);
		byte_lo = (int) (num - (byte_hi2 << 16) - (byte_hi << 8));
	}

	/// <summary>
	/// Returns -1 without a capture object, otherwise 1. Each triangle is drawn as three edges in
	/// the x/z plane, seen from above. The y coordinate is scaled but never drawn.
	/// </summary>
	public virtual int export_meshcapture()
	{
		if (!meshcapture_tool_object) return -1;
		MeshFilter[] meshfilters = meshcapture_tool_object.GetComponentsInChildren<MeshFilter>();
		Vector3[] vertices = null;
		Texture2D texture = new Texture2D(meshcapture_tool_image_width, meshcapture_tool_image_height);
		Vector3[] pos = new Vector3[3];
		int[] ind = null;
		Mesh mesh = null;
		Vector3 pivot = new Vector3();
		Transform local_transform = null;
		texture.wrapMode = TextureWrapMode.Clamp;
		if (meshcapture_tool_pivot) pivot = meshcapture_tool_pivot.position;
		else pivot = meshcapture_tool_object.transform.position;
		if (meshfilters != null)
		{
			Color[] colors = new Color[meshcapture_tool_image_width*meshcapture_tool_image_height];
			for (int i = 0; i < colors.Length; i++) colors[i] = meshcapture_background_color;
			texture.SetPixels(colors);
			foreach (MeshFilter meshfilter in meshfilters)
			{
				mesh = meshfilter.sharedMesh;
				if (!mesh) continue;
				vertices = mesh.vertices;
				ind = mesh.triangles;
				local_transform = meshfilter.gameObject.transform;
				Vector3[] normals = mesh.normals;
				for (int ii = 0; ii < ind.Length/3; ii++)
				{
					int ind0 = ind[ii*3];
					int ind1 = ind[ii*3 + 1];
					int ind2 = ind[ii*3 + 2];
					pos[0] = local_transform.TransformPoint(vertices[ind0]) - pivot;
					pos[1] = local_transform.TransformPoint(vertices[ind1]) - pivot;
					pos[2] = local_transform.TransformPoint(vertices[ind2]) - pivot;
					// Shading uses only the first vertex's normal of each triangle.
					Vector3 normal0 = normals[ind0];
					normal0.Normalize();
					color1 = meshcapture_tool_color;
					if (meshcapture_tool_shadows)
					{
						color1.r = Mathf.Abs((normal0.x + normal0.y + normal0.z)/3);
						color1.g = Mathf.Abs((normal0.x + normal0.y + normal0.z)/3);
						color1.b = Mathf.Abs((normal0.x + normal0.y + normal0.z)/3);
						color1.r = color1.r*meshcapture_tool_color.r;
						color1.g = color1.g*meshcapture_tool_color.g;
						color1.b = color1.b*meshcapture_tool_color.b;
					}
					// Positions relative to the pivot are scaled, then shifted by half the image
					// size so the pivot lands in the center. Example: width 512 and scale 10 put a
					// point 3 units right of the pivot at x 286.
					pos[0].x = pos[0].x*meshcapture_tool_scale;
					pos[0].z = pos[0].z*meshcapture_tool_scale;
					pos[0].y = pos[0].y*meshcapture_tool_scale;
					pos[0].x = pos[0].x + meshcapture_tool_image_width/2;
					pos[0].z = pos[0].z + meshcapture_tool_image_height/2;
					pos[0].y = pos[0].y + meshcapture_tool_image_height/2;
					pos[1].x = pos[1].x*meshcapture_tool_scale;
					pos[1].z = pos[1].z*meshcapture_tool_scale;
					pos[1].y = pos[1].y*meshcapture_tool_scale;
					pos[1].x = pos[1].x + meshcapture_tool_image_width/2;
					pos[1].z = pos[1].z + meshcapture_tool_image_height/2;
					pos[1].y = pos[1].y + meshcapture_tool_image_height/2;
					pos[2].x = pos[2].x*meshcapture_tool_scale;
					pos[2].z = pos[2].z*meshcapture_tool_scale;
					pos[2].y = pos[2].y*meshcapture_tool_scale;
					pos[2].x = pos[2].x + meshcapture_tool_image_width/2;
					pos[2].z = pos[2].z + meshcapture_tool_image_height/2;
					pos[2].y = pos[2].y + meshcapture_tool_image_height/2;
					float camera_x = 0;
					Line(texture, (int) (pos[0].x - camera_x), (int) pos[0].z, (int) (pos[1].x - camera_x), (int) pos[1].z, color1);
					Line(texture, (int) (pos[0].x - camera_x), (int) pos[0].z, (int) (pos[2].x - camera_x), (int) pos[2].z, color1);
					Line(texture, (int) (pos[1].x - camera_x), (int) pos[1].z, (int) (pos[2].x - camera_x), (int) pos[2].z, color1);
				}
			}
			// Stores the capture scale as a color, writing its four components into the alpha of
			// pixels (0,0) to (3,0).
			if (meshcapture_tool_save_scale)
			{
				Color ccolor = convert_float_to_color(meshcapture_tool_scale);
				Color pcolor = texture.GetPixel(0, 0);
				pcolor[3] = ccolor[0];
				texture.SetPixel(0, 0, pcolor);
				pcolor = texture.GetPixel(1, 0);
				pcolor[3] = ccolor[1];
				texture.SetPixel(1, 0, pcolor);
				pcolor = texture.GetPixel(2, 0);
				pcolor[3] = ccolor[2];
				texture.SetPixel(2, 0, pcolor);
				pcolor = texture.GetPixel(3, 0);
				pcolor[3] = ccolor[3];
				texture.SetPixel(3, 0, pcolor);
			}
			texture.Apply();
			export_texture_to_file(export_path, export_file, texture);
		}
		// The texture is shrunk to 1x1 and destroyed immediately after export.
		Color[] pc = new Color[2];
		texture.Resize(1, 1);
		texture.SetPixels(pc);
		texture.Apply();
		DestroyImmediate(texture);
		return 1;
	}

	/// <summary>
	/// Integer line drawing that sets both endpoints. Doubling dx and dy keeps the half-step error
	/// test in integers. Example: (0,0) to (4,2) sets (0,0),(1,1),(2,1),(3,2),(4,2).
	/// </summary>
	public virtual void Line(Texture2D tex, int x0, int y0, int x1, int y1, Color col)
	{
		int dy = y1 - y0;
		int dx = x1 - x0;
		int stepy;
		if (dy < 0)
		{
			dy = -dy;
			stepy = -1;
		}
		else stepy = 1;
		int stepx;
		if (dx < 0)
		{
			dx = -dx;
			stepx = -1;
		}
		else stepx = 1;
		dy <<= 1;
		dx <<= 1;
		tex.SetPixel(x0, y0, col);
		// The longer axis steps every pixel, and the other axis steps when fraction turns
		// non-negative.
		if (dx > dy)
		{
			int fraction = dy - (dx >> 1);
			while (x0 != x1)
			{
				if (fraction >= 0)
				{
					y0 += stepy;
					fraction -= dx;
				}
				x0 += stepx;
				fraction += dy;
				tex.SetPixel(x0, y0, col);
			}
		}
		else
		{
			var fraction = dx - (dy >> 1);
			while (y0 != y1)
			{
				if (fraction >= 0)
				{
					x0 += stepx;
					fraction -= dy;
				}
				y0 += stepy;
				fraction += dx;
				tex.SetPixel(x0, y0, col);
			}
		}
	}

	/// <summary>
	/// Fills every pixel; the caller still has to call Apply for the change to take effect.
	/// </summary>
	public virtual void texture_fill_color(Texture2D texture1, Color color)
	{
		Color[] pixels = new Color[texture1.width*texture1.height];
		for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
		texture1.SetPixels(0, 0, texture1.width, texture1.height, pixels);
	}

	/// <summary>
	/// Zeroes the placed counter of every tree in the tree-output layers of the current prelayer
	/// only.
	/// </summary>
	public virtual void tree_placed_reset()
	{
		for (int i = 0; i < prelayer.layer.Count; i++)
			if (prelayer.layer[i].output == layer_output_enum.tree)
			{
				for (int j = 0; j < prelayer.layer[i].tree_output.tree.Count; j++) prelayer.layer[i].tree_output.tree[j].placed = 0;
			}
	}

	/// <summary>
	/// Returns 1 on success. Failures return -6 (slice tool without a terrain), -1 (find_terrain
	/// fails) or -2 (no terrains or no layers). Split and detail checks return -3 to -8 and leave
	/// preterrain set to the failing terrain.
	/// </summary>
	public virtual int generate_begin(terraincomposer_save script, bool do_count)
	{
		prelayer = prelayers[0];
		// The fixed seed makes repeated runs use the same random sequence.
		UnityEngine.Random.seed = 10;
		if (settings.resolution_density) settings.resolution_density_conversion = 1/(settings.resolution_density_min*1f);
		if ((slice_tool_active) && !slice_tool_terrain) return -6;
		prelayer.count_terrain = 0;
		generate_world_mode = prelayers[0].prearea.active;
		int from_numbering = 0;
		// Entries with no Terrain or no terrainData are removed. index_old keeps the position
		// before removal. Example: [A, B without terrain, C] leaves C with index 1 and index_old
		// 2.
		for (int i = 0; i < terrains.Count; i++)
		{
			terrains[i].index = i;
			terrains[i].index_old = from_numbering;
			if (!terrains[i].terrain)
			{
				terrains.RemoveAt(i);
				i--;
			}
			else if (!terrains[i].terrain.terrainData)
			{
				terrains.RemoveAt(i);
				i--;
			}
			from_numbering++;
		}
		if (!find_terrain()) return -1;
		get_terrains_position();
		preterrain = terrains[prelayer.count_terrain];
		for (int i = 0; i < terrains.Count; i++)
		{
			if (terrains[i].prearea.resolution_mode == resolution_mode_enum.Automatic) select_automatic_step_resolution(terrains[i], terrains[i].prearea);
			set_area_resolution(terrains[i], terrains[i].prearea);
			// area_old is saved before the world offset is added, so it keeps terrain-local
			// coordinates.
			terrains[i].prearea.round_area_to_step(terrains[i].prearea.area);
			terrains[i].prearea.area_old = terrains[i].prearea.area;
			terrains[i].prearea.area.x = terrains[i].prearea.area.x + terrains[i].terrain.transform.position.x;
			terrains[i].prearea.area.y = terrains[i].prearea.area.y + terrains[i].terrain.transform.position.z;
			if (terrains[i].tree_instances.Count > 0) terrains[i].tree_instances.Clear();
			if (heightmap_output)
			{
				terrains[i].heights = new float[(int) terrains[i].heightmap_resolution, (int) terrains[i].heightmap_resolution];
				script_base.terrains[i].heights = terrains[i].heights;
			}
			if (color_output)
			{
				terrains[i].splat_length = terrains[i].terrain.terrainData.splatPrototypes.Length;
				if (terrains[i].splat_length < 3)
				{
					preterrain = terrains[i];
					return -4;
				}
				terrains[i].splat = new float[terrains[i].splat_length];
				// Rounded up to a multiple of 4: 5 splat prototypes give ceil(1.25)*4 = 8.
				terrains[i].splat_layer = new float[(int)(Mathf.Ceil(terrains[i].splat_length/4f)*4)];
			}
			else if (splat_output)
			{
				terrains[i].splat_length = terrains[i].terrain.terrainData.splatPrototypes.Length;
				if (terrains[i].splat_length == 0) if (color_output || splat_output)
				{
					preterrain = terrains[i];
					return -3;
				}
				if (terrains[i].splat_length == 1 && splat_output)
				{
					preterrain = terrains[i];
					return -5;
				}
				// The first terrain is the reference. A later terrain with fewer splat prototypes
				// fails with -7.
				if (terrains[i].splat_length < terrains[0].splat_length)
				{
					preterrain = terrains[i];
					return -7;
				}
				terrains[i].splat = new float[terrains[i].splat_length];
				terrains[i].splat_layer = new float[(int)(Mathf.Ceil(terrains[i].splat_length/4f)*4)];
			}
			if (grass_output)
			{
				terrains[i].grass_detail = new detail_class[terrains[i].terrain.terrainData.detailPrototypes.Length];
				// grass_detail is allocated before this check, so a terrain that fails with -8
				// keeps its new array.
				if (terrains[i].terrain.terrainData.detailPrototypes.Length < terrains[0].terrain.terrainData.detailPrototypes.Length)
				{
					preterrain = terrains[i];
					return -8;
				}
				for (int j = 0; j < terrains[i].grass_detail.Length; j++)
				{
					terrains[i].grass_detail[j] = new detail_class();
					terrains[i].grass_detail[j].detail = new int[(int) terrains[i].detail_resolution, (int) terrains[i].detail_resolution];
				}
				terrains[i].grass = new float[terrains[i].terrain.terrainData.detailPrototypes.Length];
			}
		}
		if (terrains.Count == 0) return -2;
		generate_pause = false;
		prelayer_stack.Add(0);
		link_placed_reference();
		loop_prelayer("(gfc)(slv)(ocr)(asr)(cpo)(ias)(eho)(st)(cmn)(lrf)(ed)", 0, false);
		if (generate_world_mode)
		{
			// In world mode the area grows by half a step on each side, e.g. with step 10, xMin
			// drops by 5 and xMax rises by 5.
			prelayer.prearea.area.yMin = prelayer.prearea.area.yMin - prelayer.prearea.step.y/2;
			prelayer.prearea.area.yMax = prelayer.prearea.area.yMax + prelayer.prearea.step.y/2;
			prelayer.prearea.area.xMin = prelayer.prearea.area.xMin - prelayer.prearea.step.x/2;
			prelayer.prearea.area.xMax = prelayer.prearea.area.xMax + prelayer.prearea.step.x/2;
		}
		// Heightmap output stays on only if heightmap_output_layer is set.
		if (!heightmap_output_layer) heightmap_output = false;
		if (prelayer.layer.Count == 0) return -2;
		if (prelayers.Count > 1) area_stack_enabled = true;
		generate_time_start = Time.realtimeSinceStartup;
		generate_time = 0;
		tree_number = 0;
		generate_terrain_start();
		return 1;
	}

	/// <summary>
	/// Picks the mode with the largest map resolution among the active outputs, checked in the
	/// order heightmap, splat, detail. Because the test is strictly greater, a tie keeps the
	/// earlier mode. With no matching output, Splatmap is chosen.
	/// </summary>
	public virtual void select_automatic_step_resolution(terrain_class preterrain1, area_class prearea)
	{
		int max_resolution = 0;
		if (preterrain1.terrain.terrainData.heightmapResolution > max_resolution && heightmap_output)
		{
			max_resolution = preterrain1.terrain.terrainData.heightmapResolution;
			prearea.resolution_mode = resolution_mode_enum.Heightmap;
		}
		if (preterrain1.terrain.terrainData.alphamapResolution > max_resolution) if (color_output || splat_output)
			{
				max_resolution = preterrain1.terrain.terrainData.alphamapResolution;
				prearea.resolution_mode = resolution_mode_enum.Splatmap;
			}
		if (preterrain1.terrain.terrainData.detailResolution > max_resolution && grass_output)
		{
			max_resolution = 3;
			prearea.resolution_mode = resolution_mode_enum.Detailmap;
		}
		if (max_resolution == 0) prearea.resolution_mode = resolution_mode_enum.Splatmap;
	}

	/// <summary>
	/// Outside world mode, the prelayer takes the current terrain's area, and only that terrain is
	/// marked on_row. Work starts at the top row, area.yMax.
	/// </summary>
	public virtual void generate_terrain_start()
	{
		if (!generate_world_mode)
		{
			prelayer.prearea = preterrain.prearea;
			for (int i = 0; i < terrains.Count; i++) terrains[i].on_row = false;
			preterrain.on_row = true;
		}
		prelayer.y = prelayer.prearea.area.yMax;
		select_image_prelayer();
		if (button_export)
		{
			// Two bytes per height sample: resolution 513 gives 513² × 2 = 526338 bytes.
			if (heightmap_output) export_bytes = new byte[(int) (Mathf.Pow(preterrain.terrain.terrainData.heightmapResolution, 2)*2)];
			if (!export_texture) export_texture = new Texture2D(1, 1);
			// The export texture is a square of the area resolution, filled with black and applied
			// before use.
			export_texture.Resize((int) (preterrain.prearea.resolution), (int) (preterrain.prearea.resolution), TextureFormat.RGB24, false);
			texture_fill_color(export_texture, Color.black);
			export_texture.Apply();
		}
	}
}
