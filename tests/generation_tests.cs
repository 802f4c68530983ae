/*
 * Builds terrains and a terraincomposer_save component through example_host, gives the component a
 * layer with an output and a filter, runs the generation and reads back what lands in the stub
 * engine: heights, alphamap weights, detail layers, tree instances, placed GameObjects and
 * exported files. Each test expects example_host.run to return 1 for a finished run and a negative
 * code for each setup it refuses. Expected values follow from the rising heights of
 * terrain_with_heights and the image from example_host.gradient, which the checks expect as world
 * heights of x × 10/32 at column x, so 5 at column 16. GameObject.Find searches a registry that
 * keeps every object made by earlier tests, so each test gives the objects it looks up names of
 * their own.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// UnityEngine.Random and the GameObject registry are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class generation_tests
{
	// Heights rising from 0 at x 0 to 1 at the last column, or one height all over.
	static Terrain terrain_with_heights(string name, float x, float flat = -1)
	{
		Terrain terrain = example_host.make_terrain(name, x);
		float[,] heights = new float[33, 33];
		// Heights are indexed [y, x], as SetHeights takes them, so the value rises along x and
		// column 16 holds 0.5 in every row. Any flat of 0 or more, 0 included, replaces the
		// gradient, which is why the default is -1.
		for (int j = 0; j < 33; j++) for (int i = 0; i < 33; i++) heights[j, i] = flat < 0 ? i/32f : flat;
		terrain.terrainData.SetHeights(0, 0, heights);
		return terrain;
	}

	/// <summary>
	/// The first alphamap texture holds splats 0 to 3 in r, g, b and a, so each Color compared
	/// below is the weight of those four splats at one pixel.
	/// </summary>
	static Color alpha(Terrain terrain, int x, int y) { return terrain.terrainData.alphamapTextures[0].GetPixel(x, y); }

	[Fact]
	public void heightmap_follows_image()
	{
		Terrain terrain = example_host.make_terrain("heightmap", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		example_host.add_layer(script, layer_output_enum.heightmap, filter_type_enum.Image);
		script.filter[0].preimage.image.Add(example_host.gradient(33));
		script.heightmap_output = true;
		Assert.Equal(1, example_host.run(script));
		// Heights are equal along a row, so row 7 could be any row; column 16 must read 16 × 10/32
		// = 5 to three decimals.
		for (int x = 0; x < 33; x++) Assert.Equal(x*10/32f, terrain.terrainData.GetHeight(x, 7), 3);
	}

	[Fact]
	public void steepness_filter_times_direction_subfilter()
	{
		Terrain terrain = terrain_with_heights("steepness", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		example_host.add_layer(script, layer_output_enum.heightmap, filter_type_enum.Steepness);
		script.subfilter.Add(new filter_class {type = filter_type_enum.Direction});
		script.filter[0].presubfilter.filter_index.Add(0);
		script.heightmap_output = true;
		// The Direction subfilter scales the Steepness result: 17.354/90 ≈ 0.193, times 0.75 ≈
		// 0.145, compared with the middle height over the 10 that a full height reaches.
		Assert.Equal(1, example_host.run(script));
		// Rising 10 over 32 towards +x: 17.35 degrees of 90, and the slope faces -x, 270 degrees of 360.
		Assert.Equal(17.354f/90*0.75f, terrain.terrainData.GetHeight(16, 16)/10, 3);
	}

	[Fact]
	public void splat_follows_height()
	{
		Terrain terrain = terrain_with_heights("splat", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		example_host.add_layer(script, layer_output_enum.splat, filter_type_enum.Height).splat_output.splat.AddRange(new int[] {0, 1});
		script.splat_output = true;
		Assert.Equal(1, example_host.run(script));
		// Column 3 lies low on the slope and column 28 high; each pixel carries the whole weight
		// on one of the two listed splats, with no blend.
		Assert.Equal(new Color(1, 0, 0, 0), alpha(terrain, 3, 10));
		Assert.Equal(new Color(0, 1, 0, 0), alpha(terrain, 28, 10));
	}

	[Fact]
	public void color_fills_first_three_splats()
	{
		Terrain terrain = example_host.make_terrain("color", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		layer_class layer = example_host.add_layer(script, layer_output_enum.color, filter_type_enum.Height);
		layer.color_output.color_range.Add(new color_range_class {color_start = new Color(1, 0.5f, 0), color_end = new Color(1, 0.5f, 0)});
		script.color_output = true;
		// The terrain as example_host makes it is refused with -4; setting four splat prototypes
		// lets the same script run, and also resets every weight to splat 0 before the colour is
		// written.
		Assert.Equal(-4, example_host.run(script));
		terrain.terrainData.splatPrototypes = new SplatPrototype[4];
		Assert.Equal(1, example_host.run(script));
		// The orange's r, g and b become the first three splat weights, and the fourth splat, in
		// a, stays 0.
		Assert.Equal(new Color(1, 0.5f, 0, 0), alpha(terrain, 12, 20));
	}

	[Fact]
	public void grass_on_picked_detail_layer_of_each_terrain()
	{
		Terrain first = example_host.make_terrain("grass", 0);
		Terrain second = example_host.make_terrain("grass2", 32);
		second.terrainData.detailPrototypes = new DetailPrototype[2];
		// Only the second terrain gets two detail layers at resolution 16, so it is read 16 × 16
		// while the first is read 32 × 32.
		second.terrainData.SetDetailResolution(16, 8);
		terraincomposer_save script = example_host.make_component(first, second);
		example_host.add_layer(script, layer_output_enum.grass, filter_type_enum.Height).grass_output.grass.AddRange(new int[] {0, 1});
		script.grass_output = true;
		script.settings.grass_density = 8;
		Assert.Equal(1, example_host.run(script));
		// GetDetailLayer returns [y, x], so [5, 9] is row 5, column 9; the sampled cells hold
		// grass_density, 8, and layer 1 of the second terrain stays 0 there.
		Assert.Equal(8, first.terrainData.GetDetailLayer(0, 0, 32, 32, 0)[5, 9]);
		Assert.Equal(8, second.terrainData.GetDetailLayer(0, 0, 16, 16, 0)[15, 15]);
		Assert.Equal(0, second.terrainData.GetDetailLayer(0, 0, 16, 16, 1)[15, 15]);
		// resolution 32 times 1/16 is 2, so the count is divided by 4.
		script.settings.resolution_density = true;
		script.settings.resolution_density_min = 16;
		Assert.Equal(1, example_host.run(script));
		Assert.Equal(2, first.terrainData.GetDetailLayer(0, 0, 32, 32, 0)[5, 9]);
		script.settings.resolution_density = false;
		// With resolution_density off again, strength 0.5 halves the count, 8 × 0.5 = 4, where the
		// previous run gave 8 / 4 = 2.
		script.prelayers[0].layer[0].strength = 0.5f;
		Assert.Equal(1, example_host.run(script));
		Assert.Equal(4, first.terrainData.GetDetailLayer(0, 0, 32, 32, 0)[5, 9]);
	}

	[Fact]
	public void trees_sized_coloured_and_kept_apart()
	{
		// Each distance_level value gets a fresh terrain and component, and the level is the
		// message of the spacing check, so a failure names it.
		foreach (distance_level_enum level in Enum.GetValues(typeof(distance_level_enum)))
		{
			Terrain terrain = terrain_with_heights("trees", 0);
			terraincomposer_save script = example_host.make_component(terrain);
			layer_class layer = example_host.add_layer(script, layer_output_enum.tree, filter_type_enum.Random);
			tree_class tree = new tree_class {height_start = 1, height_end = 3, width_start = 1, width_end = 2, unlink = 0.2f, distance_level = level, min_distance = new Vector3(3, 0, 3)};
			// The index is read before the Add, so it is the index the Height filter ends up at.
			tree.prefilter.filter_index.Add(script.filter.Count);
			script.filter.Add(new filter_class {type = filter_type_enum.Height});
			// A range from black to white gives greys, which the check that r equals g relies on.
			tree.precolor_range.color_range.Add(new color_range_class {color_start = new Color(0, 0, 0), color_end = new Color(1, 1, 1)});
			layer.tree_output.tree.Add(tree);
			Assert.Equal(1, example_host.run(script));
			TreeInstance[] trees = terrain.terrainData.treeInstances;
			Assert.True(trees.Length > 10);
			foreach (TreeInstance t in trees)
			{
				// Fractions of the terrain size, jittered by up to half a step.
				Assert.InRange(t.position.x, -0.5f/32, 1 + 0.5f/32);
				Assert.InRange(t.position.z, -0.5f/32, 1 + 0.5f/32);
				// The Height filter gives the height: 1 + 2 x the ground's height, read at the cell.
				Assert.InRange(t.heightScale - (1 + 2*t.position.y), -0.15f, 0.15f);
				// Ground at height 0.5 asks for heightScale 1 + 2 × 0.5 = 2, give or take 0.15;
				// width must stay within width_start and width_end.
				Assert.InRange(t.widthScale, 1, 2);
				Assert.Equal(t.color.r, t.color.g);
				// Multiplying the fractions by 32 gives cells, and every other tree must lie at
				// least min_distance 3 away, less 0.001 for rounding; Equals skips the tree
				// itself.
				foreach (TreeInstance other in trees)
					if (!other.Equals(t)) Assert.True(new Vector3((t.position.x - other.position.x)*32, 0, (t.position.z - other.position.z)*32).magnitude >= 3 - 1e-3f, level.ToString());
			}
		}
	}

	[Fact]
	public void tree_of_one_height_gets_a_width()
	{
		Terrain terrain = example_host.make_terrain("tree_one_height", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		example_host.add_layer(script, layer_output_enum.tree, filter_type_enum.Random).tree_output.tree.Add(new tree_class {height_start = 2, height_end = 2, width_start = 1, width_end = 2});
		Assert.Equal(1, example_host.run(script));
		// With no height range, every tree gets width_start, 1.
		foreach (TreeInstance t in terrain.terrainData.treeInstances) Assert.Equal(1, t.widthScale);
		// On ground at the top, the Height filter gives 1, which picks the last tree.
		Terrain top = terrain_with_heights("tree_top", 0, 1);
		script = example_host.make_component(top);
		example_host.add_layer(script, layer_output_enum.tree, filter_type_enum.Height).tree_output.tree.Add(new tree_class());
		Assert.Equal(1, example_host.run(script));
		Assert.NotEmpty(top.terrainData.treeInstances);
	}

	static object_class object_layer(terraincomposer_save script, string name, int place_max)
	{
		GameObject prefab = new GameObject(name);
		prefab.AddComponent<Renderer>();
		// place_maximum with place_max caps how many copies are placed, under a new parent named
		// name plus s; each call adds one more layer to the first prelayer, which child_area
		// relies on.
		object_class object1 = new object_class {object1 = prefab, parent = new GameObject(name + "s").transform, place_maximum = true, place_max = place_max};
		example_host.add_layer(script, layer_output_enum.@object, filter_type_enum.Random).object_output.@object.Add(object1);
		return object1;
	}

	[Fact]
	public void objects_named_at_height_turned_by_map_up_to_max()
	{
		Terrain terrain = terrain_with_heights("objects", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		object_class boulder = object_layer(script, "Boulder", 5);
		boulder.terrain_height = true;
		boulder.rotation_steps = true;
		boulder.rotation_step = new Vector3(0, 45, 0);
		rotation_map_class rotation_map = script.prelayers[0].layer[0].object_output.rotation_map;
		rotation_map.active = true;
		rotation_map.preimage.image.Add(new Texture2D(4, 4));
		// The whole 4 × 4 map is red 0.3, so every boulder reads the same 108 degrees, which is
		// 2.4 rotation steps of 45.
		script.texture_fill_color(rotation_map.preimage.image[0], new Color(0.3f, 0, 0));
		Assert.Equal(1, example_host.run(script));
		Assert.Equal(5, boulder.placed);
		// Names count from 0, so place_max 5 ends with Boulder_4.
		Assert.False(GameObject.Find("Boulder_5"));
		for (int i = 0; i < 5; i++)
		{
			Transform placed = GameObject.Find("Boulder_" + i).transform;
			Assert.Same(boulder.parent, placed.parent);
			// Dividing x and z by 32 turns world units into the 0 to 1 fractions
			// GetInterpolatedHeight takes, so with terrain_height each boulder sits on the ground.
			Assert.Equal(terrain.terrainData.GetInterpolatedHeight(placed.position.x/32, placed.position.z/32), placed.position.y, 3);
			// red 0.3 is 108 degrees, snapped to 90.
			Assert.Equal(90, placed.rotation.eulerAngles.y, 2);
			Assert.Equal(new Vector3(1, 1, 1), placed.localScale);
		}
	}

	[Fact]
	public void objects_combined_under_a_parent_per_material()
	{
		terraincomposer_save script = example_host.make_component(example_host.make_terrain("combine", 0));
		object_class stone = object_layer(script, "Stone", 7);
		// With mesh_combine 2 and two materials, each stone goes under a Stone_mat parent for its
		// material, and the last check keeps each combine_count between 1 and 2.
		stone.mesh_combine = 2;
		stone.object_material.active = true;
		stone.object_material.material.AddRange(new Material[] {new Material(), new Material()});
		Assert.Equal(1, example_host.run(script));
		int[] in_parent = new int[2];
		for (int i = 0; i < 7; i++)
		{
			GameObject placed = GameObject.Find("Stone_" + i);
			// The material's index in the list is also the number in the name of its group parent.
			int material = stone.object_material.material.IndexOf(((Renderer) placed.GetComponent(typeof(Renderer))).sharedMaterial);
			Assert.Equal("Stone_mat" + material, placed.transform.parent.name);
			Assert.Same(stone.parent, placed.transform.parent.parent);
			Assert.NotSame(script.Combine_Children, placed.transform.parent.gameObject);
			in_parent[material]++;
		}
		Assert.Equal(7, in_parent[0] + in_parent[1]);
		Assert.All(stone.object_material.combine_count, count => Assert.InRange(count, 1, 2));
	}

	[Fact]
	public void group_rotation_shares_the_first_rotation()
	{
		terraincomposer_save script = example_host.make_component(example_host.make_terrain("group", 0));
		object_class pine = object_layer(script, "Pine", 4);
		pine.rotation_end = new Vector3(0, 360, 0);
		object_output_class output = script.prelayers[0].layer[0].object_output;
		output.@object.Add(new object_class());
		output.group_rotation = true;
		output.min_distance_x_rot = output.min_distance_z_rot = 100;
		Assert.Equal(1, example_host.run(script));
		// The four recorded rotations, one per pine under place_max 4, must all equal the first,
		// and rotation_end 0, 360, 0 lets that one have a y other than 0.
		Assert.Equal(4, output.objects_placed_rot.Count);
		Assert.All(output.objects_placed_rot, rotation => Assert.Equal(output.objects_placed_rot[0], rotation));
		Assert.NotEqual(0, output.objects_placed_rot[0].y);
	}

	// Two objects named parent_name, each with child prelayer 1 around it, which places three
	// child_name objects.
	static object_class child_area(terraincomposer_save script, string parent_name, string child_name)
	{
		object_class hut = object_layer(script, parent_name, 2);
		hut.prelayer_created = true;
		hut.prelayer_index = 1;
		prelayer_class child = new prelayer_class {index = 1};
		child.prearea.active = true;
		// area_old spans 4 by 4, from -2 to 2 on each axis around the parent, at a step of 2.
		child.prearea.area_old = new Rect(-2, -2, 4, 4);
		child.prearea.step_old = new Vector2(2, 2);
		script.prelayers.Add(child);
		object_class fence = object_layer(script, child_name, 3);
		// The layer object_layer appended as layer 1 of the first prelayer is moved into the child
		// prelayer, and clearing fence.parent lets the fences hang under their hut, as the child
		// test checks.
		child.layer.Add(script.prelayers[0].layer[1]);
		script.prelayers[0].layer.RemoveAt(1);
		fence.parent = null;
		hut.object_child.Add(fence);
		return hut;
	}

	[Fact]
	public void child_area_placed_around_each_object()
	{
		terraincomposer_save script = example_host.make_component(example_host.make_terrain("child", 0));
		object_class hut = child_area(script, "Hut", "Fence");
		object_class fence = hut.object_child[0];
		Assert.Equal(1, example_host.run(script));
		Assert.Equal(2, hut.placed);
		// Three fences, fence's place_max, around each of the two huts make 6.
		Assert.Equal(6, fence.placed);
		Vector3 first = GameObject.Find("Hut_0").transform.position, second = GameObject.Find("Hut_1").transform.position;
		// The parent's sweep went on along the row after the first child area.
		Assert.Equal(first.z, second.z);
		Assert.True(second.x > first.x);
		for (int i = 0; i < 6; i++)
		{
			Transform placed = GameObject.Find("Fence_" + i).transform;
			// Fences 0 to 2 belong to Hut_0 and 3 to 5 to Hut_1, so children follow the order in
			// which their parents were placed.
			Assert.Equal(i < 3 ? "Hut_0" : "Hut_1", placed.parent.name);
			// Offsets stay inside the 4 by 4 child area, with half a unit more on the +x and -z
			// sides.
			Assert.InRange(placed.position.x - placed.parent.position.x, -2, 2.5f);
			Assert.InRange(placed.position.z - placed.parent.position.z, -2.5f, 2);
		}
	}

	[Fact]
	public void child_area_turned_with_its_object_and_resumed_after_row_break()
	{
		// The second run breaks each row after every object, also inside the turned child area.
		int[] break_x_step = {50, 0};
		// Each wall is kept as its parent's x and its own x and z to two decimals, so the two runs
		// compare as text.
		string[][] walls = new string[2][];
		for (int run = 0; run < 2; run++)
		{
			terraincomposer_save script = example_host.make_component(example_host.make_terrain("turned", 0));
			// The run number in the names keeps GameObject.Find from reaching the other run's
			// objects.
			object_class tower = child_area(script, "Tower" + run, "Wall" + run);
			// The map turns the first tower, at x 1, by 45 degrees, and not the second, at x 2.
			tower.rotation_map.active = true;
			tower.rotation_map.preimage.image.Add(new Texture2D(32, 1));
			// Red 0.125 is 45 degrees of 360; every other pixel of the new texture stays 0, no
			// turn.
			tower.rotation_map.preimage.image[0].SetPixel(1, 0, new Color(0.125f, 0, 0));
			script.break_x_step = break_x_step[run];
			Assert.Equal(1, example_host.run(script));
			walls[run] = new string[tower.object_child[0].placed];
			for (int i = 0; i < walls[run].Length; i++)
			{
				Transform placed = GameObject.Find("Wall" + run + "_" + i).transform;
				walls[run][i] = placed.parent.position.x + " " + placed.position.x.ToString("0.00") + " " + placed.position.z.ToString("0.00");
			}
		}
		// The second tower's area is not turned, so its walls lie along one row.
		Assert.Equal(new string[] {"2 1.41 30.17", "2 2.83 30.17", "2 4.24 30.17"}, walls[0][^3..]);
		// Breaking rows must not move any wall: both runs give the same strings in the same order.
		Assert.Equal(walls[0], walls[1]);
	}

	[Fact]
	public void line_points_recorded_and_placed()
	{
		Terrain terrain = terrain_with_heights("line", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		object_layer(script, "Post", 0);
		object_output_class output = script.prelayers[0].layer[0].object_output;
		output.object_mode = object_mode_enum.LinePlacement;
		output.line_placement.line_list[0].color = new Color(1, 0, 0);
		Texture2D image = new Texture2D(33, 33);
		image.SetPixel(5, 6, new Color(1, 0, 2/255f));
		image.SetPixel(20, 9, new Color(1, 0, 4/255f));
		// Two pixels carry the line's red of 1; the third, with red 0.5, does not match it.
		image.SetPixel(12, 12, new Color(0.5f, 0, 6/255f));
		output.line_placement.preimage.image.Add(image);
		script.line_output = true;
		Assert.Equal(1, example_host.run(script));
		Assert.Same(output, output.placed_reference);
		// A point keeps the pixel's x and z and takes y from the ground: column 5 gives 5 × 10/32
		// = 1.5625.
		Assert.Equal(new Vector3(5, 5*10/32f, 6), output.line_placement.line_list[0].points[2]);
		// Post_1 stands on the point at pixel 20, 9, at height 20 × 10/32 = 6.25, and only two
		// posts exist.
		Assert.Equal(new Vector3(20, 20*10/32f, 9), GameObject.Find("Post_1").transform.position);
		Assert.Equal(2, output.placed);
		Assert.False(GameObject.Find("Post_2"));
	}

	[Fact]
	public void world_mode_sweeps_both_terrains_and_stitches()
	{
		Terrain low = terrain_with_heights("world_low", 0, 0);
		Terrain high = terrain_with_heights("world_high", 32, 1);
		terraincomposer_save script = example_host.make_component(low, high);
		layer_class layer = example_host.add_layer(script, layer_output_enum.splat, filter_type_enum.Height);
		layer.splat_output.splat.AddRange(new int[] {0, 1});
		layer.stitch = true;
		script.splat_output = true;
		area_class world = script.prelayers[0].prearea;
		world.active = true;
		// A width of 64 at step 1 covers both terrains, the second starting at x 32.
		world.area = new Rect(0, 0, 64, 32);
		world.step = new Vector2(1, 1);
		Assert.Equal(1, example_host.run(script));
		Assert.Equal(new Color(1, 0, 0, 0), alpha(low, 10, 10));
		Assert.Equal(new Color(0, 1, 0, 0), alpha(high, 10, 10));
		// The edge column of the second terrain copies the first terrain's weights.
		Assert.Equal(new Color(1, 0, 0, 0), alpha(high, 0, 10));
	}

	[Fact]
	public void slice_reads_heights_of_shifted_terrain()
	{
		Terrain source = terrain_with_heights("slice_source", 100);
		Terrain terrain = example_host.make_terrain("slice", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		example_host.add_layer(script, layer_output_enum.heightmap, filter_type_enum.Height);
		script.heightmap_output = true;
		script.slice_tool_active = true;
		// With no slice_tool_terrain set, the run is refused with -6.
		Assert.Equal(-6, example_host.run(script));
		script.slice_tool_terrain = source;
		script.slice_tool_rect = new Rect(100, 0, 32, 32);
		script.slice_tool_offset = new Vector2(-96, 0);
		script.slice_tool_min_height = 0.25f;
		Assert.Equal(1, example_host.run(script));
		// Rect x 100 plus offset -96 puts the source's first column at x 4: columns 0 to 3 read
		// the minimum, 0.25 × 10 = 2.5, and column 20 reads (20 - 4) × 10/32 = 5.
		for (int x = 0; x < 33; x++) Assert.Equal(x < 4 ? 2.5f : (x - 4)*10/32f, terrain.terrainData.GetHeight(x, 3), 3);
	}

	[Fact]
	public void export_writes_files_per_terrain_and_leaves_terrains()
	{
		Terrain first = example_host.make_terrain("export", 0);
		terraincomposer_save script = example_host.make_component(first, example_host.make_terrain("export2", 32));
		example_host.add_layer(script, layer_output_enum.heightmap, filter_type_enum.Image);
		script.filter[0].preimage.image.Add(example_host.gradient(33));
		script.heightmap_output = true;
		script.button_export = true;
		script.export_path = Directory.CreateTempSubdirectory().FullName;
		script.export_file = "map";
		Assert.Equal(1, example_host.run(script));
		// Files are numbered by the terrain's place in make_component: map_0 is the first terrain,
		// map_1 the second.
		byte[] raw = File.ReadAllBytes(script.export_path + "/map_1.raw");
		StbImageSharp.ImageResult png = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(script.export_path + "/map_0.png"), StbImageSharp.ColorComponents.RedGreenBlue);
		Assert.Equal(33*33*2, raw.Length);
		for (int x = 0; x < 33; x++)
		{
			int height = (int) (x/32f*65535);
			// 16-bit big-endian samples: row 5 starts 5 × 66 bytes in, and column 16 holds (int)
			// (0.5 × 65535) = 32767.
			Assert.Equal(height, raw[x*2 + 5*66]*256 + raw[x*2 + 1 + 5*66]);
			// Row 5 from the bottom; green and blue hold the high and low byte.
			Assert.Equal(height >> 8, png.Data[((32 - 5)*33 + x)*3 + 1]);
			// Exporting leaves the terrain's own heights at 0.
			Assert.Equal(0, first.terrainData.GetHeight(x, 5));
		}
	}

	[Fact]
	public void refusals()
	{
		Assert.Equal(-1, example_host.run(example_host.make_component()));
		Terrain first = example_host.make_terrain("refused", 0), second = example_host.make_terrain("refused2", 32);
		terraincomposer_save script = example_host.make_component(first, second);
		Assert.Equal(-2, example_host.run(script));
		// Later steps change one thing each on the same script and terrains, so each expected code
		// belongs to the setup just made.
		example_host.add_layer(script, layer_output_enum.splat, filter_type_enum.Height);
		script.splat_output = true;
		first.terrainData.splatPrototypes = new SplatPrototype[0];
		Assert.Equal(-3, example_host.run(script));
		first.terrainData.splatPrototypes = new SplatPrototype[1];
		Assert.Equal(-5, example_host.run(script));
		first.terrainData.splatPrototypes = new SplatPrototype[3];
		Assert.Equal(-7, example_host.run(script));
		script.splat_output = false;
		script.grass_output = true;
		first.terrainData.detailPrototypes = new DetailPrototype[2];
		Assert.Equal(-8, example_host.run(script));
	}
}
