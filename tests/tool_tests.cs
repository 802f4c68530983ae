/*
 * xUnit tests for terraincomposer_save. The tool_tests build terrains and components through
 * example_host and check grass reset, clearing of duplicate terrain entries, erasing, reference
 * restoring and mesh-capture export. The helper_tests call helpers for color, height bytes,
 * drawing and tree counters on a plain instance. xUnit creates a new test-class instance for each
 * test, so every helper test gets a fresh script field.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class tool_tests
{
	[Fact]
	public void reset_grass_of_one_or_every_terrain()
	{
		Terrain first = example_host.make_terrain("reset", 0), second = example_host.make_terrain("reset2", 32);
		terraincomposer_save script = example_host.make_component(first, second);
		int[,] plants = new int[32, 32];
		plants[3, 4] = 5;
		first.terrainData.SetDetailLayer(0, 0, 0, plants);
		second.terrainData.SetDetailLayer(0, 0, 0, plants);
		// With false, only the given entry's detail layer is cleared, so the second terrain keeps
		// its 5. The entry's color_terrain is set to (0.5, 0.5, 1).
		script.terrain_reset_grass(script.terrains[0], false);
		Assert.Equal(0, first.terrainData.GetDetailLayer(0, 0, 32, 32, 0)[3, 4]);
		Assert.Equal(5, second.terrainData.GetDetailLayer(0, 0, 32, 32, 0)[3, 4]);
		Assert.Equal(new Color(0.5f, 0.5f, 1), script.terrains[0].color_terrain);
		// An entry without a terrain: alone nothing happens, with all the others are reset.
		script.terrains.Insert(0, new terrain_class());
		script.terrain_reset_grass(script.terrains[0], false);
		script.terrain_reset_grass(script.terrains[0], true);
		Assert.Equal(0, second.terrainData.GetDetailLayer(0, 0, 32, 32, 0)[3, 4]);
		// After the insert, the second terrain's entry has moved to index 2.
		Assert.Equal(new Color(0.5f, 0.5f, 1), script.terrains[2].color_terrain);
	}

	[Fact]
	public void second_entry_of_a_terrain_is_cleared()
	{
		Terrain terrain = example_host.make_terrain("double", 0);
		terraincomposer_save script = example_host.make_component(terrain, terrain);
		// The second entry holds the same terrain as the first, so the check returns true and
		// nulls that entry's terrain.
		Assert.True(script.terrains_check_double(script.terrains[1]));
		Assert.Null(script.terrains[1].terrain);
		// Once the copy is cleared, the first entry no longer has a duplicate and keeps its
		// terrain.
		Assert.False(script.terrains_check_double(script.terrains[0]));
		Assert.Same(terrain, script.terrains[0].terrain);
	}

	[Fact]
	public void erase_terrain_keeps_one_entry()
	{
		terraincomposer_save script = example_host.make_component(example_host.make_terrain("erase", 0), example_host.make_terrain("erase2", 32));
		script.terrains[1].tile_x = 1;
		// Erasing index 0 moves the second entry down, resets its tile_x from 1 to 0, and leaves
		// only its name in smooth_tool_terrain.
		script.erase_terrain(0);
		Assert.Equal(0, script.terrains[0].tile_x);
		Assert.Equal(new string[] {"erase2"}, script.smooth_tool_terrain);
		// Erasing the last entry leaves one empty entry, not an empty list, and terrain_text reads
		// "1".
		script.erase_terrain(0);
		Assert.Single(script.terrains);
		Assert.Null(script.terrains[0].terrain);
		Assert.Equal("1", script.terrain_text);
	}

	[Fact]
	public void references_found_again_by_name()
	{
		Terrain terrain = example_host.make_terrain("linked", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		object_class tower = new object_class {object1 = new GameObject("Tower"), parent = new GameObject("Towers").transform};
		example_host.add_layer(script, layer_output_enum.@object, filter_type_enum.Random).object_output.@object.Add(tower);
		GameObject tower_object = tower.object1;
		Transform towers = tower.parent;
		// set_references must run while the references are still assigned. Otherwise
		// restore_references has nothing to bring back, and the same instances would not be
		// returned.
		script.set_references();
		script.terrains[0].terrain = null;
		tower.object1 = null;
		tower.parent = null;
		script.restore_references();
		Assert.Same(terrain, script.terrains[0].terrain);
		Assert.Same(tower_object, tower.object1);
		Assert.Same(towers, tower.parent);
	}

	[Fact]
	public void meshcapture_draws_edges_and_stores_scale()
	{
		terraincomposer_save script = example_host.make_component();
		// With no meshcapture_tool_object set, the export returns -1.
		Assert.Equal(-1, script.export_meshcapture());
		GameObject captured = new GameObject("Captured");
		Mesh mesh = new Mesh();
		// One triangle spanning x and z from -10 to 10, drawn into a 64 by 64 image.
		mesh.vertices = new Vector3[] {new Vector3(-10, 0, -10), new Vector3(10, 0, -10), new Vector3(0, 0, 10)};
		mesh.normals = new Vector3[] {new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0)};
		mesh.triangles = new int[] {0, 1, 2};
		captured.AddComponent<MeshFilter>().sharedMesh = mesh;
		script.meshcapture_tool_object = captured;
		script.meshcapture_tool_image_width = script.meshcapture_tool_image_height = 64;
		script.meshcapture_tool_scale = 1.5f;
		script.meshcapture_tool_save_scale = true;
		script.export_path = Directory.CreateTempSubdirectory().FullName;
		script.export_file = "mesh";
		Assert.Equal(1, script.export_meshcapture());
		byte[] png = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(script.export_path + "/mesh.png"), StbImageSharp.ColorComponents.RedGreenBlueAlpha).Data;
		// PNG rows run from the top: texture row y is PNG row 63 - y.
		Func<int, int, int> red = (x, y) => png[((63 - y)*64 + x)*4];
		// Column 32 crosses the triangle's edges at texture rows 17 and 47, which come out red.
		// Row 30 lies inside and stays 0.
		Assert.Equal(255, red(32, 17));
		Assert.Equal(255, red(32, 47));
		Assert.Equal(0, red(32, 30));
		byte[] scale = new byte[4];
		// The saved scale is a float split over the alpha bytes of the first four pixels of
		// texture row 0, which is PNG row 63.
		for (int i = 0; i < 4; i++) scale[i] = png[(63*64 + i)*4 + 3];
		Assert.Equal(1.5f, BitConverter.ToSingle(scale));
	}
}

public class helper_tests
{
	terraincomposer_save script = new terraincomposer_save();

	[Fact]
	public void color_position_and_range()
	{
		// Gray 0.5 between black and white gives 0.5. A green value of 1.5 outside the range gives
		// 0. Identical ends give 1.
		Assert.Equal(0.5f, script.calc_color_pos(new Color(0.5f, 0.5f, 0.5f), Color.black, Color.white));
		Assert.Equal(0, script.calc_color_pos(new Color(0.5f, 1.5f, 0.5f), Color.black, Color.white));
		Assert.Equal(1, script.calc_color_pos(Color.white, Color.white, Color.white));
		Assert.True(script.color_in_range(new Color(0.5f, 0.2f, 0.9f), Color.white, Color.black));
		// A red value of 0.5 lies outside the bounds 0.6 and 1, so the color is out of range.
		Assert.False(script.color_in_range(new Color(0.5f, 0.2f, 0.9f), Color.white, new Color(0.6f, 0, 0)));
	}

	[Fact]
	public void random_color_lies_between_the_colors()
	{
		Color color = script.random_color_from_range(new Color(0, 0, 1), new Color(1, 0.5f, 0));
		// g equal to r/2 and b equal to 1 - r show that all channels use one shared random factor.
		// The check allows 5 decimal places.
		Assert.Equal(color.r/2, color.g, 5);
		Assert.Equal(1 - color.r, color.b, 5);
	}

	[Fact]
	public void bytes_of_a_height()
	{
		script.convert_16to8_bit(0.5f);
		// 0.5 scaled to 16 bits gives 32767, which is 127·256 + 255.
		Assert.Equal((127, 255), (script.byte_hi, script.byte_lo));
		script.convert_24to8_bit(0.5f);
		// 64 in the top byte is 64·65536 = 4194304.
		Assert.Equal((64, 0, 0), (script.byte_hi2, script.byte_hi, script.byte_lo));
	}

	[Fact]
	public void texture_drawing()
	{
		Texture2D texture = new Texture2D(8, 8);
		script.texture_fill_color(texture, Color.black);
		script.Line(texture, 1, 1, 6, 3, Color.white);
		Assert.Equal(Color.white, texture.GetPixel(1, 1));
		// Both endpoints of the line are drawn, and (1,3) off the line stays black.
		Assert.Equal(Color.white, texture.GetPixel(6, 3));
		Assert.Equal(Color.black, texture.GetPixel(1, 3));
	}

	[Fact]
	public void tree_placed_reset()
	{
		layer_class layer = new layer_class {output = layer_output_enum.tree};
		layer.tree_output.tree.Add(new tree_class {placed = 3});
		// prelayer must point at a prelayer before layers are added to it; tree_placed_reset then
		// zeroes each tree's placed count.
		script.prelayer = script.prelayers[0];
		script.prelayer.layer.Add(layer);
		script.tree_placed_reset();
		Assert.Equal(0, layer.tree_output.tree[0].placed);
	}
}
