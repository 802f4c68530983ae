/*
 * Plain classes with public fields hold what a terraincomposer_save generation reads and fills. A
 * prelayer holds layers; a layer names its output kind, reaches filters by index into the
 * component's filter list, and carries one output block per kind, of which calc_filter_value reads
 * the splat, color or grass block matching layer.output. terrain_class caches a terrain's sizes,
 * map conversions and working arrays for the run, and loop_prelayer's (cpo) command empties the
 * placed lists and counters.
 */
using System.Collections.Generic;
using UnityEngine;

public enum layer_output_enum {heightmap, color, splat, tree, grass, @object}
/// <summary>
/// set_area_resolution gives Heightmap and Detailmap their own map's step and resolution; Automatic
/// and Splatmap both take the splatmap's.
/// </summary>
public enum resolution_mode_enum {Automatic, Heightmap, Splatmap, Detailmap}
public enum distance_level_enum {This, Layer, LayerLevel, Global}
public enum object_mode_enum {Normal, LinePlacement}
public enum distance_mode_enum {Circle, Square}
public enum distance_rotation_enum {Fixed, Rotated}
/// <summary>
/// calc_filter_value turns each type into a curve input: Height the height, Steepness degree/90,
/// Direction the normal's bearing over 360, Random random_range/1000, Image the mean of r, g and b.
/// </summary>
public enum filter_type_enum {Height, Steepness, Direction, Random, Image}

public class terrain_class
{
	public Terrain terrain;
	public string name = string.Empty;
	public Color color_terrain;
	public int tile_x;
	public int tile_z;
	public Vector2 tiles = new Vector2(1, 1);
	/// <summary>
	/// select_image_prelayer uses this as the image index when a filter has more than one image;
	/// with one image every terrain shares it.
	/// </summary>
	public int index;
	public int index_old;
	public area_class prearea = new area_class();
	public Rect rect;
	public Vector3 size;
	public List<TreeInstance> tree_instances = new List<TreeInstance>();
	public float[,] heights;
	public float heightmap_resolution;
	public float splatmap_resolution;
	public float detail_resolution;
	/// <summary>
	/// World units per map cell: heightmaps divide size by resolution - 1, splat and detail maps by
	/// resolution, so 32 units over 33 samples and over 32 texels both give 1.
	/// </summary>
	public Vector2 heightmap_conversion;
	public Vector2 splatmap_conversion;
	public Vector2 detailmap_conversion;
	public int splat_length;
	/// <summary>
	/// calc_filter_value clears this and sets one entry for a splat layer, or writes r, g, b into
	/// entries 0 to 2 for a color layer, so it must be long enough for the largest index written.
	/// </summary>
	public float[] splat = new float[0];
	public float[] splat_layer = new float[0];
	public float[] grass = new float[0];
	public detail_class[] grass_detail = new detail_class[0];
	/// <summary>
	/// Holds four splats per texture in r, g, b and a; terrain_apply calls Apply on each.
	/// </summary>
	public Texture2D[] splat_alpha = new Texture2D[0];
	public bool on_row;
}

public class prelayer_class
{
	public List<layer_class> layer = new List<layer_class>();
	public area_class prearea = new area_class();
	public int index;
	public int count_terrain;
	public float x;
	public float y;
	public float counter_y;
	public float break_x_value;
	public List<distance_class> objects_placed = new List<distance_class>();
}

public class area_class
{
	public bool active;
	public Rect area;
	public Rect area_old;
	public Vector2 step;
	public Vector2 step_old;
	public float resolution;
	public resolution_mode_enum resolution_mode;
	public bool rotation_active;
	public Vector3 rotation;
	public Vector2 center;

	/// <summary>
	/// Snaps x, y, width and height each to the nearest multiple of step, x and width on step.x, y
	/// and height on step.y: with step.x 1.5, x 4 becomes round(2.67)*1.5 = 4.5.
	/// </summary>
	public virtual void round_area_to_step(Rect area1)
	{
		area = new Rect(Mathf.Round(area1.x/step.x)*step.x, Mathf.Round(area1.y/step.y)*step.y, Mathf.Round(area1.width/step.x)*step.x, Mathf.Round(area1.height/step.y)*step.y);
	}
}

public class layer_class
{
	public layer_output_enum output;
	public float strength = 1;
	public prefilter_class prefilter = new prefilter_class();
	public bool stitch;
	public List<distance_class> objects_placed = new List<distance_class>();
	public tree_output_class tree_output = new tree_output_class();
	public object_output_class object_output = new object_output_class();
	public splat_output_class splat_output = new splat_output_class();
	public grass_output_class grass_output = new grass_output_class();
	public precolor_range_class color_output = new precolor_range_class();
}

public class prefilter_class
{
	/// <summary>
	/// Positions in terraincomposer_save.filter for layer and tree prefilters, and in subfilter for
	/// a filter's presubfilter.
	/// </summary>
	public List<int> filter_index = new List<int>();
}

public class filter_class
{
	public filter_type_enum type;
	public animation_curve_class curve = new animation_curve_class();
	public image_class preimage = new image_class();
	/// <summary>
	/// calc_filter_value multiplies the curves of these subfilters into subfilter_value, so an
	/// empty list leaves it at 1.
	/// </summary>
	public prefilter_class presubfilter = new prefilter_class();
}

public class splat_output_class
{
	public List<int> splat = new List<int>();
	public animation_curve_class splat_value = new animation_curve_class();
}

public class grass_output_class
{
	public List<int> grass = new List<int>();
	public animation_curve_class grass_value = new animation_curve_class();
}

public class tree_output_class
{
	public List<tree_class> tree = new List<tree_class>();
	public animation_curve_class tree_value = new animation_curve_class();
	public float scale = 1;
	public int placed;
}

public class tree_class
{
	public int prototypeindex;
	public int placed;
	public prefilter_class prefilter = new prefilter_class();
	public float height_start;
	public float height_end;
	public float width_start;
	public float width_end;
	public float unlink;
	public distance_level_enum distance_level;
	public Vector3 min_distance;
	public bool distance_include_scale;
	public bool distance_include_scale_group;
	public distance_rotation_enum distance_rotation_mode;
	public distance_mode_enum distance_mode;
	public List<distance_class> objects_placed = new List<distance_class>();
	public precolor_range_class precolor_range = new precolor_range_class();
}

public class object_output_class
{
	public List<object_class> @object = new List<object_class>();
	public object_mode_enum object_mode;
	public animation_curve_class object_value = new animation_curve_class();
	public line_placement_class line_placement = new line_placement_class();
	public object_output_class placed_reference;
	public rotation_map_class rotation_map = new rotation_map_class();
	public bool group_rotation;
	public bool group_rotation_steps;
	public Vector3 group_rotation_step;
	/// <summary>
	/// check_object_rotate scans only the indices present in both this list and objects_placed_rot.
	/// </summary>
	public List<Vector3> objects_placed = new List<Vector3>();
	public List<Vector3> objects_placed_rot = new List<Vector3>();
	public float min_distance_x_rot;
	public float min_distance_z_rot;
	public float scale = 1;
	public int placed;
}

public class object_class
{
	public string name = string.Empty;
	/// <summary>
	/// line_generate clones this at each recorded point and names each copy after it with _ and the
	/// running placed count, as Rock_0, Rock_1.
	/// </summary>
	public GameObject object1;
	public GameObject object2;
	public Transform parent;
	public string parent_name = string.Empty;
	public Vector3 position_start;
	public Vector3 position_end;
	public Vector3 rotation_start;
	public Vector3 rotation_end;
	public Vector3 scale_start = new Vector3(1, 1, 1);
	public Vector3 scale_end = new Vector3(1, 1, 1);
	public float unlink_y;
	public float unlink_z;
	public rotation_map_class rotation_map = new rotation_map_class();
	public bool rotation_steps;
	public Vector3 rotation_step;
	public bool terrain_rotate;
	public bool terrain_height;
	public bool look_at_parent;
	public Vector3 parent_rotation;
	public distance_level_enum distance_level;
	public Vector3 min_distance;
	public bool distance_include_scale;
	public bool distance_include_scale_group;
	public distance_rotation_enum distance_rotation_mode;
	public distance_mode_enum distance_mode;
	public List<distance_class> objects_placed = new List<distance_class>();
	public object_material_class object_material = new object_material_class();
	public int mesh_combine;
	public bool combine_total;
	public string combine_parent_name = string.Empty;
	public bool place_maximum;
	public int place_max;
	public bool place_maximum_total;
	public int placed;
	public int placed_prelayer;
	public bool prelayer_created;
	/// <summary>
	/// With prelayer_created set, loop_prelayer walks prelayers[prelayer_index] as this object's
	/// child prelayer unless no_child is set.
	/// </summary>
	public int prelayer_index;
	public List<object_class> object_child = new List<object_class>();
	public bool parent_set;
}

public class detail_class
{
	public int[,] detail;
}

public class animation_curve_class
{
	/// <summary>
	/// Starts as a straight line from 0,0 to 1,1, so on 0 to 1 a curve returns its input.
	/// </summary>
	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
}

public class precolor_range_class
{
	public List<color_range_class> color_range = new List<color_range_class>();
	public animation_curve_class color_range_value = new animation_curve_class();
}

public class color_range_class
{
	public Color color_start;
	public Color color_end;
}

public class line_placement_class
{
	public image_class preimage = new image_class();
	public List<line_list_class> line_list = new List<line_list_class> {new line_list_class()};
}

/// <summary>
/// A point slot that was never recorded holds the zero vector.
/// </summary>
public class line_list_class
{
	public Color color;
	/// <summary>
	/// line_generate skips every zero-vector slot, so a point recorded at the world origin is
	/// skipped as well.
	/// </summary>
	public Vector3[] points = new Vector3[256];
}

public class rotation_map_class
{
	public bool active;
	public image_class preimage = new image_class();

	/// <summary>
	/// The red channel gives the y rotation, 0 to 360 degrees.
	/// </summary>
	public virtual float calc_rotation(Color color)
	{
		// A red of 0.25 gives 90 degrees.
		return color.r*360;
	}
}

/// <summary>
/// One image for all terrains, or one per terrain by terrain index. image_select is the one chosen
/// for the terrain being generated.
/// </summary>
public class image_class
{
	public List<Texture2D> image = new List<Texture2D>();
	/// <summary>
	/// select_image_prelayer sets this to null, and generate_error to true, when the chosen index
	/// has no image.
	/// </summary>
	public Texture2D image_select;
}

public class object_material_class
{
	public bool active;
	public List<Material> material = new List<Material>();
	public int[] combine_count = new int[1];
	public GameObject[] combine_parent = new GameObject[1];

	/// <summary>
	/// Gives the object's Renderer a material drawn at random from index start on, and returns
	/// that index.
	/// </summary>
	public virtual int set_material(GameObject object1, int start)
	{
		// With int bounds Random.Range excludes its maximum, so with 3 materials and start 0 the
		// index is 0, 1 or 2; the next line keeps any index above the last material at the last.
		int index = Mathf.FloorToInt(Random.Range(start, material.Count));
		if (index > material.Count - 1) index = material.Count - 1;
		((Renderer) object1.GetComponent(typeof(Renderer))).sharedMaterial = material[index];
		return index;
	}
}

public class distance_class
{
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 min_distance;
	public distance_rotation_enum distance_rotation;
	public distance_mode_enum distance_mode;
}

public class setting_class
{
	public bool resolution_density;
	public int resolution_density_min = 1;
	public float resolution_density_conversion;
	public int smooth_angle = 1;
	public float grass_density;
}
