using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
	public List<terrain_class> terrains = new List<terrain_class>();
	public List<prelayer_class> prelayers = new List<prelayer_class> {new prelayer_class()};
	public prelayer_class prelayer;
	public terrain_class preterrain;
	public layer_class current_layer;
	public List<filter_class> filter = new List<filter_class>();
	public List<filter_class> subfilter = new List<filter_class>();
	public setting_class settings = new setting_class();
	// The component whose terrains receive the heights: this one, unless the host links another.
	public terraincomposer_save script_base;
	public GameObject Combine_Children;
	public distance_class object_info = new distance_class();
	public List<distance_class> objects_placed = new List<distance_class>();
	public List<int> prelayer_stack = new List<int>();
	public List<Rect> area_stack = new List<Rect>();
	public bool area_stack_enabled;

	public bool heightmap_output;
	public bool color_output;
	public bool splat_output;
	public bool grass_output;
	public bool line_output;
	public bool button_export;
	public bool slice_tool_active;
	public Terrain slice_tool_terrain;
	public Rect slice_tool_rect;
	public Vector2 slice_tool_offset;
	public float slice_tool_min_height;
	public string export_path = string.Empty;
	public string export_file = string.Empty;
	public Color export_color = Color.white;
	public Color tree_color = Color.white;
	public Texture2D export_texture;
	public byte[] export_bytes;

	public GameObject meshcapture_tool_object;
	public Transform meshcapture_tool_pivot;
	public int meshcapture_tool_image_width = 256;
	public int meshcapture_tool_image_height = 256;
	public float meshcapture_tool_scale = 1;
	public Color meshcapture_tool_color = Color.white;
	public Color meshcapture_background_color = Color.black;
	public bool meshcapture_tool_shadows;
	public bool meshcapture_tool_save_scale;
	public string[] smooth_tool_terrain = new string[0];
	public string terrain_text = string.Empty;

	// Run state of a generation.
	public bool generate;
	public bool generate_error;
	public bool generate_pause;
	public bool generate_world_mode;
	public int generate_step = 3;
	public int break_x_step = 50;
	public bool break_x;
	public int row_object_count;
	public float generate_time;
	public float generate_time_start;
	public float generate_call_time;
	public int tree_number;
	public bool heightmap_output_layer;
	public bool measure_normal;
	public float local_x;
	public float local_y;
	public float local_x_rot;
	public float local_y_rot;
	public float layer_x;
	public float layer_y;
	public int map_x;
	public int map_y;
	public int detailmap_x;
	public int detailmap_y;
	public int heightmap_x;
	public int heightmap_y;
	public float degree;
	public Vector3 normal;
	public float height;
	public float height_interpolated;
	public float random_range;
	public float random_range2;
	public float filter_value;
	public float subfilter_value;
	public float filter_strength;
	public int count_value;
	public Vector3 position;
	public Vector3 scale;
	public bool place_object;
	public Color color1;
	public int byte_hi;
	public int byte_lo;
	public int byte_hi2;

	/// <summary>
	/// From prelayer.count_terrain on, moves count_terrain to the first entry that has a terrain.
	/// </summary>
	public virtual bool find_terrain()
	{
		for (int i = prelayer.count_terrain; i < terrains.Count; i++)
			if (terrains[i].terrain)
			{
				prelayer.count_terrain = i;
				return true;
			}
		return false;
	}

	public virtual void get_terrains_position()
	{
		for (int i = 0; i < terrains.Count; i++)
		{
			terrains[i].size = terrains[i].terrain.terrainData.size;
			terrains[i].rect = new Rect(terrains[i].terrain.transform.position.x, terrains[i].terrain.transform.position.z, terrains[i].size.x, terrains[i].size.z);
		}
	}

	/// <summary>
	/// Reads the terrain's map resolutions and gives the area the step and resolution of the map
	/// its resolution_mode names. An area with no width yet becomes the whole terrain.
	/// </summary>
	public virtual void set_area_resolution(terrain_class preterrain1, area_class prearea)
	{
		TerrainData data = preterrain1.terrain.terrainData;
		preterrain1.heightmap_resolution = data.heightmapResolution;
		preterrain1.splatmap_resolution = data.alphamapResolution;
		preterrain1.detail_resolution = data.detailResolution;
		preterrain1.heightmap_conversion = new Vector2(data.size.x/(data.heightmapResolution - 1), data.size.z/(data.heightmapResolution - 1));
		preterrain1.splatmap_conversion = new Vector2(data.size.x/data.alphamapResolution, data.size.z/data.alphamapResolution);
		preterrain1.detailmap_conversion = new Vector2(data.size.x/data.detailResolution, data.size.z/data.detailResolution);
		preterrain1.splat_alpha = data.alphamapTextures;
		if (prearea.resolution_mode == resolution_mode_enum.Heightmap)
		{
			prearea.resolution = preterrain1.heightmap_resolution;
			prearea.step = preterrain1.heightmap_conversion;
		}
		else if (prearea.resolution_mode == resolution_mode_enum.Detailmap)
		{
			prearea.resolution = preterrain1.detail_resolution;
			prearea.step = preterrain1.detailmap_conversion;
		}
		else
		{
			prearea.resolution = preterrain1.splatmap_resolution;
			prearea.step = preterrain1.splatmap_conversion;
		}
		if (prearea.area.width == 0) prearea.area = new Rect(0, 0, data.size.x, data.size.z);
	}

	/// <summary>
	/// Links each LinePlacement output to the output at the same prelayer and layer in script_base,
	/// which receives the recorded line points.
	/// </summary>
	public virtual void link_placed_reference()
	{
		for (int i = 0; i < prelayers.Count; i++)
			for (int j = 0; j < prelayers[i].layer.Count; j++)
				if (prelayers[i].layer[j].object_output.object_mode == object_mode_enum.LinePlacement)
					prelayers[i].layer[j].object_output.placed_reference = script_base.prelayers[i].layer[j].object_output;
	}

	/// <summary>
	/// Walks prelayers[index], and unless no_child is set the child prelayers of its objects, doing
	/// each code of command that has work here: (eho) finds a heightmap layer, (cmn) a Direction
	/// filter, (cpo) clears what was placed, (ocr) sizes the combine slots to the materials, (lrf)
	/// empties the line points.
	/// </summary>
	public virtual void loop_prelayer(string command, int index, bool no_child)
	{
		if (index == 0)
		{
			heightmap_output_layer = false;
			measure_normal = false;
		}
		if (command.Contains("(cpo)"))
		{
			objects_placed.Clear();
			prelayers[index].objects_placed.Clear();
		}
		foreach (layer_class layer in prelayers[index].layer)
		{
			if (command.Contains("(eho)") && layer.output == layer_output_enum.heightmap) heightmap_output_layer = true;
			if (command.Contains("(cmn)"))
				foreach (int i in layer.prefilter.filter_index)
				{
					if (filter[i].type == filter_type_enum.Direction) measure_normal = true;
					foreach (int j in filter[i].presubfilter.filter_index) if (subfilter[j].type == filter_type_enum.Direction) measure_normal = true;
				}
			if (command.Contains("(cpo)"))
			{
				layer.objects_placed.Clear();
				layer.object_output.objects_placed.Clear();
				layer.object_output.objects_placed_rot.Clear();
				layer.object_output.placed = 0;
				layer.tree_output.placed = 0;
				foreach (tree_class tree in layer.tree_output.tree)
				{
					tree.objects_placed.Clear();
					tree.placed = 0;
				}
			}
			if (command.Contains("(lrf)"))
				foreach (line_list_class line in layer.object_output.line_placement.line_list) line.points = new Vector3[256];
			foreach (object_class object1 in layer.object_output.@object)
			{
				if (command.Contains("(cpo)"))
				{
					object1.objects_placed.Clear();
					object1.placed = 0;
					object1.placed_prelayer = 0;
				}
				if (command.Contains("(ocr)"))
				{
					object1.object_material.combine_count = new int[Math.Max(1, object1.object_material.material.Count)];
					object1.object_material.combine_parent = new GameObject[object1.object_material.combine_count.Length];
				}
				if (object1.prelayer_created && !no_child) loop_prelayer(command, object1.prelayer_index, no_child);
			}
		}
	}

	/// <summary>
	/// Selects for preterrain the image of each Image filter, rotation map and line placement that
	/// the current prelayer's layers read: the only one, or the one at the terrain's index.
	/// generate_error tells whether one is missing.
	/// </summary>
	public virtual void select_image_prelayer()
	{
		generate_error = false;
		void select(image_class preimage)
		{
			int i = preimage.image.Count > 1 ? preterrain.index : 0;
			preimage.image_select = i < preimage.image.Count ? preimage.image[i] : null;
			if (!preimage.image_select) generate_error = true;
		}
		void select_filters(prefilter_class prefilter)
		{
			foreach (int i in prefilter.filter_index)
			{
				if (filter[i].type == filter_type_enum.Image) select(filter[i].preimage);
				foreach (int j in filter[i].presubfilter.filter_index) if (subfilter[j].type == filter_type_enum.Image) select(subfilter[j].preimage);
			}
		}
		foreach (layer_class layer in prelayer.layer)
		{
			select_filters(layer.prefilter);
			foreach (tree_class tree in layer.tree_output.tree) select_filters(tree.prefilter);
			if (layer.object_output.rotation_map.active) select(layer.object_output.rotation_map.preimage);
			foreach (object_class object1 in layer.object_output.@object) if (object1.rotation_map.active) select(object1.rotation_map.preimage);
			if (layer.object_output.object_mode == object_mode_enum.LinePlacement) select(layer.object_output.line_placement.preimage);
		}
	}

	/// <summary>
	/// The selected image's pixel at terrain-local x, y, the terrain's size spread over the image.
	/// </summary>
	public virtual Color calc_image_value(image_class preimage, float x, float y)
	{
		Texture2D image = preimage.image_select;
		return image.GetPixel((int) Mathf.Round(x/preterrain.size.x*(image.width - 1)), (int) Mathf.Round(y/preterrain.size.z*(image.height - 1)));
	}

	/// <summary>
	/// Adds the filter's curve at its input to filter_value, sets subfilter_value to the product of
	/// its subfilters' curves, and from filter_value sets the current layer's splat, color or grass
	/// values.
	/// </summary>
	public virtual void calc_filter_value(filter_class filter1, float y, float x)
	{
		float input(filter_class filter2)
		{
			if (filter2.type == filter_type_enum.Height) return height;
			if (filter2.type == filter_type_enum.Steepness) return degree/90;
			if (filter2.type == filter_type_enum.Direction) return (Mathf.Atan2(normal.x, normal.z)*Mathf.Rad2Deg + 360)%360/360;
			if (filter2.type == filter_type_enum.Random) return random_range/1000;
			Color color = calc_image_value(filter2.preimage, layer_x, layer_y);
			return (color.r + color.g + color.b)/3;
		}
		int pick(AnimationCurve curve, int count)
		{
			int value = Mathf.FloorToInt(curve.Evaluate(filter_value)*count);
			return value > count - 1 ? count - 1 : value < 0 ? 0 : value;
		}
		filter_value += filter1.curve.curve.Evaluate(input(filter1));
		subfilter_value = 1;
		foreach (int i in filter1.presubfilter.filter_index) subfilter_value *= subfilter[i].curve.curve.Evaluate(input(subfilter[i]));
		if (current_layer.output == layer_output_enum.splat && current_layer.splat_output.splat.Count > 0)
		{
			Array.Clear(preterrain.splat);
			preterrain.splat[current_layer.splat_output.splat[pick(current_layer.splat_output.splat_value.curve, current_layer.splat_output.splat.Count)]] = current_layer.strength*subfilter_value;
		}
		else if (current_layer.output == layer_output_enum.color && current_layer.color_output.color_range.Count > 0)
		{
			color_range_class color_range = current_layer.color_output.color_range[pick(current_layer.color_output.color_range_value.curve, current_layer.color_output.color_range.Count)];
			Color color = random_color_from_range(color_range.color_start, color_range.color_end);
			for (int i = 0; i < 3; i++) preterrain.splat[i] = color[i]*current_layer.strength*subfilter_value;
		}
		else if (current_layer.output == layer_output_enum.grass && current_layer.grass_output.grass.Count > 0)
		{
			Array.Clear(preterrain.grass);
			preterrain.grass[current_layer.grass_output.grass[pick(current_layer.grass_output.grass_value.curve, current_layer.grass_output.grass.Count)]] = 1;
		}
	}

	/// <summary>
	/// The slope in degrees, 0 flat and 90 vertical, from the heights smooth height cells around
	/// terrain-local x, y.
	/// </summary>
	public virtual float calc_terrain_angle(terrain_class preterrain1, float x, float y, int smooth)
	{
		TerrainData data = preterrain1.terrain.terrainData;
		float cell_x = preterrain1.heightmap_conversion.x*smooth;
		float cell_z = preterrain1.heightmap_conversion.y*smooth;
		float slope_x = (data.GetInterpolatedHeight((x + cell_x)/preterrain1.size.x, y/preterrain1.size.z) - data.GetInterpolatedHeight((x - cell_x)/preterrain1.size.x, y/preterrain1.size.z))/(2*cell_x);
		float slope_z = (data.GetInterpolatedHeight(x/preterrain1.size.x, (y + cell_z)/preterrain1.size.z) - data.GetInterpolatedHeight(x/preterrain1.size.x, (y - cell_z)/preterrain1.size.z))/(2*cell_z);
		return Mathf.Atan2(Mathf.Sqrt(slope_x*slope_x + slope_z*slope_z), 1)*Mathf.Rad2Deg;
	}

	/// <summary>
	/// x, y turned around center_x, center_y by angle degrees, as a y rotation turns x and z.
	/// </summary>
	public virtual Vector2 calc_rotation_pixel(float x, float y, float center_x, float center_y, float angle)
	{
		Vector3 turned = Quaternion.Euler(new Vector3(0, angle, 0))*new Vector3(x - center_x, 0, y - center_y);
		return new Vector2(turned.x + center_x, turned.z + center_y);
	}

	/// <summary>
	/// False when object_info lies within its min_distance of a placed entry: an ellipse (Circle) or
	/// a box (Square) on x and z, turned by its y rotation when Rotated, and on y only when
	/// min_distance.y is not 0. Otherwise object_info is recorded and true is returned.
	/// </summary>
	public virtual bool check_object_distance(List<distance_class> objects_placed1)
	{
		Vector3 min = object_info.min_distance;
		foreach (distance_class placed in objects_placed1)
		{
			Vector3 offset = object_info.position - placed.position;
			if (object_info.distance_rotation == distance_rotation_enum.Rotated) offset = Quaternion.Euler(new Vector3(0, -object_info.rotation.y, 0))*offset;
			bool inside;
			if (object_info.distance_mode == distance_mode_enum.Circle) inside = offset.x*offset.x*min.z*min.z + offset.z*offset.z*min.x*min.x < min.x*min.x*min.z*min.z;
			else inside = Mathf.Abs(offset.x) < min.x && Mathf.Abs(offset.z) < min.z;
			if (inside && (min.y == 0 || Mathf.Abs(offset.y) < min.y)) return false;
		}
		objects_placed1.Add(new distance_class {position = object_info.position, rotation = object_info.rotation, min_distance = min, distance_rotation = object_info.distance_rotation, distance_mode = object_info.distance_mode});
		return true;
	}

	/// <summary>
	/// The index of the first placed position within x and z of position that has a rotation, or -1.
	/// </summary>
	public virtual int check_object_rotate(List<Vector3> objects_placed1, List<Vector3> objects_placed_rot1, Vector3 position1, int x, int z)
	{
		for (int i = 0; i < objects_placed1.Count && i < objects_placed_rot1.Count; i++)
			if (Mathf.Abs(objects_placed1[i].x - position1.x) <= x && Mathf.Abs(objects_placed1[i].z - position1.z) <= z) return i;
		return -1;
	}

	public virtual float get_terrain_alpha(terrain_class preterrain1, int x, int y, int splat)
	{
		return preterrain1.splat_alpha[splat/4].GetPixel(x, y)[splat%4];
	}

	/// <summary>
	/// Writes what this run made into the terrain, except in an export run.
	/// </summary>
	public virtual void terrain_apply(terrain_class preterrain1)
	{
		if (button_export) return;
		TerrainData data = preterrain1.terrain.terrainData;
		if (heightmap_output) data.SetHeights(0, 0, preterrain1.heights);
		foreach (Texture2D texture in preterrain1.splat_alpha) texture.Apply();
		if (grass_output) for (int i = 0; i < preterrain1.grass_detail.Length; i++) data.SetDetailLayer(0, 0, i, preterrain1.grass_detail[i].detail);
		if (preterrain1.tree_instances.Count > 0) data.treeInstances = preterrain1.tree_instances.ToArray();
	}

	/// <summary>
	/// Places the first object of each LinePlacement layer of prelayers[index] at every point its
	/// lines recorded.
	/// </summary>
	public virtual void line_generate(int index)
	{
		foreach (layer_class layer in prelayers[index].layer)
		{
			if (layer.output != layer_output_enum.@object || layer.object_output.object_mode != object_mode_enum.LinePlacement || layer.object_output.@object.Count == 0) continue;
			object_class object1 = layer.object_output.@object[0];
			foreach (line_list_class line in layer.object_output.line_placement.line_list)
				foreach (Vector3 point in line.points)
				{
					if (point.Equals(new Vector3())) continue;
					GameObject object_temp = (GameObject) Instantiate(object1.object1, point, Quaternion.identity);
					object_temp.transform.parent = object1.parent;
					object_temp.name = object1.object1.name + "_" + object1.placed;
					object1.placed++;
					layer.object_output.placed++;
				}
		}
	}

	public virtual void export_texture_to_file(string path, string file, Texture2D texture)
	{
		File.WriteAllBytes(path + "/" + file + ".png", texture.EncodeToPNG());
	}

	/// <summary>
	/// The float's four bytes as r, g, b and a.
	/// </summary>
	public virtual Color convert_float_to_color(float value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		return new Color(bytes[0]/255f, bytes[1]/255f, bytes[2]/255f, bytes[3]/255f);
	}

	public virtual void set_smooth_tool_terrain_popup()
	{
		smooth_tool_terrain = new string[terrains.Count];
		for (int i = 0; i < terrains.Count; i++) smooth_tool_terrain[i] = terrains[i].terrain ? terrains[i].terrain.name : string.Empty;
	}

	public virtual void set_terrain_text()
	{
		terrain_text = terrains.Count.ToString();
	}
}
