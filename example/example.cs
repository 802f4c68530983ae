// The start: does the Unity editor's part, which is not here. It makes a terrain and the
// component, sets the component's layers and runs a generation as the editor's update does.
// Given a folder, it does an export run into that folder instead.
using System;
using System.IO;
using UnityEngine;

public static class example_host
{
	/// <summary>
	/// A 32 by 10 by 32 terrain with 33 height samples, so heightmap_conversion is 32/(33-1) = 1
	/// unit per cell, and 32-texel alphamap and detail maps. Its prototypes give splat indices 0
	/// and 1, grass 0 and tree 0.
	/// </summary>
	public static Terrain make_terrain(string name, float x)
	{
		Terrain terrain = new GameObject(name).AddComponent<Terrain>();
		terrain.transform.position = new Vector3(x, 0, 0);
		terrain.terrainData = new TerrainData();
		terrain.terrainData.size = new Vector3(32, 10, 32);
		terrain.terrainData.heightmapResolution = 33;
		terrain.terrainData.alphamapResolution = 32;
		terrain.terrainData.SetDetailResolution(32, 8);
		terrain.terrainData.splatPrototypes = new SplatPrototype[] {new SplatPrototype(), new SplatPrototype()};
		terrain.terrainData.detailPrototypes = new DetailPrototype[] {new DetailPrototype()};
		terrain.terrainData.treePrototypes = new TreePrototype[] {new TreePrototype()};
		return terrain;
	}

	/// <summary>
	/// Wraps the terrains in terrain_class entries in argument order and makes the component its
	/// own script_base, so link_placed_reference links each line output to itself.
	/// </summary>
	public static terraincomposer_save make_component(params Terrain[] terrains)
	{
		terraincomposer_save script = new GameObject("TerrainComposer").AddComponent<terraincomposer_save>();
		foreach (Terrain terrain in terrains) script.terrains.Add(new terrain_class {terrain = terrain});
		script.script_base = script;
		script.Combine_Children = new GameObject("Combine_Children");
		return script;
	}

	/// <summary>
	/// A layer of prelayers[0] with one filter of the given type.
	/// </summary>
	public static layer_class add_layer(terraincomposer_save script, layer_output_enum output, filter_type_enum type)
	{
		// Layers reach filters by position in the shared script.filter, so Count - 1 right after
		// the Add is the new filter's index; the first call gives 0, which Main reads as
		// script.filter[0].
		layer_class layer = new layer_class {output = output};
		script.filter.Add(new filter_class {type = type});
		layer.prefilter.filter_index.Add(script.filter.Count - 1);
		script.prelayers[0].layer.Add(layer);
		return layer;
	}

	/// <summary>
	/// Black at x 0 to white at the last column.
	/// </summary>
	public static Texture2D gradient(int size)
	{
		Texture2D texture = new Texture2D(size, size);
		for (int y = 0; y < size; y++)
			for (int x = 0; x < size; x++) texture.SetPixel(x, y, Color.white*(x/(size - 1f)));
		return texture;
	}

	/// <summary>
	/// generate_begin, then generate_output until the run ends. Returns generate_begin's code.
	/// </summary>
	public static int run(terraincomposer_save script)
	{
		int code = script.generate_begin(script, false);
		// Any code but 1 returns before generate is set, so no output step runs for a refused
		// start.
		if (code != 1) return code;
		script.generate = true;
		while (script.generate) script.generate_output(script.prelayer);
		return code;
	}

	public static void Main(string[] args)
	{
		Terrain terrain = make_terrain("Terrain", 0);
		terraincomposer_save script = make_component(terrain);
		add_layer(script, layer_output_enum.heightmap, filter_type_enum.Image);
		// calc_image_value maps terrain-local x over the 32-unit size onto pixels 0 to 32, so x 16
		// reads pixel 16, whose r, g, b mean of 0.5 becomes the Image filter's input.
		script.filter[0].preimage.image.Add(gradient(33));
		// calc_filter_value picks floor(curve(filter_value)*2) clamped to 0..1 among these
		// entries, so with the default linear curve a filter value under 0.5 picks splat 0 and one
		// from 0.5 up picks splat 1.
		add_layer(script, layer_output_enum.splat, filter_type_enum.Height).splat_output.splat.AddRange(new int[] {0, 1});
		add_layer(script, layer_output_enum.grass, filter_type_enum.Height).grass_output.grass.Add(0);
		script.settings.grass_density = 4;
		layer_class trees = add_layer(script, layer_output_enum.tree, filter_type_enum.Random);
		trees.strength = 0.1f;
		trees.tree_output.tree.Add(new tree_class {height_start = 1, height_end = 2, width_start = 1, width_end = 1.5f, min_distance = new Vector3(2, 0, 2)});
		layer_class objects = add_layer(script, layer_output_enum.@object, filter_type_enum.Random);
		objects.strength = 0.05f;
		objects.object_output.@object.Add(new object_class {object1 = new GameObject("Rock"), parent = new GameObject("Rocks").transform, terrain_height = true});
		script.heightmap_output = script.splat_output = script.grass_output = true;
		if (args.Length > 0)
		{
			// In an export run terrain_apply returns at once, so the terrain data stays as
			// make_terrain left it.
			script.button_export = true;
			script.export_path = args[0];
			script.export_file = "terrain";
		}

		int code = run(script);
		if (code != 1)
		{
			Console.WriteLine("refused: " + code);
			return;
		}
		if (script.button_export)
		{
			// The pattern lists every file in the folder whose name starts with export_file, such
			// as a terrain.png written by export_texture_to_file.
			foreach (string file in Directory.GetFiles(script.export_path, script.export_file + "*")) Console.WriteLine("written: " + file);
			return;
		}
		foreach (terrain_class preterrain in script.terrains)
		{
			TerrainData data = preterrain.terrain.terrainData;
			float lowest = float.MaxValue, highest = float.MinValue;
			for (int y = 0; y < data.heightmapResolution; y++)
				for (int x = 0; x < data.heightmapResolution; x++)
				{
					lowest = Math.Min(lowest, data.GetHeight(x, y));
					highest = Math.Max(highest, data.GetHeight(x, y));
				}
			int[] leads = new int[data.splatPrototypes.Length];
			for (int y = 0; y < data.alphamapResolution; y++)
				for (int x = 0; x < data.alphamapResolution; x++)
				{
					int lead = 0;
					// Splat i's weight is channel i%4 of alphamap texture i/4, as
					// get_terrain_alpha reads it; the strict > keeps the lower index on ties, so
					// equal weights count for splat 0.
					for (int i = 1; i < leads.Length; i++) if (preterrain.terrain.terrainData.alphamapTextures[i/4].GetPixel(x, y)[i%4] > data.alphamapTextures[lead/4].GetPixel(x, y)[lead%4]) lead = i;
					leads[lead]++;
				}
			int plants = 0;
			// GetDetailLayer over the whole detail map gives layer 0's plant count in each cell,
			// and their sum is the terrain's total.
			foreach (int count in data.GetDetailLayer(0, 0, data.detailResolution, data.detailResolution, 0)) plants += count;
			// object_output.placed counts over the whole layer, so each terrain's line shows the
			// same object total.
			Console.WriteLine(preterrain.terrain.name + ": height " + lowest + " to " + highest + ", pixels led by splat 0, 1: " + string.Join(", ", leads)
				+ ", grass plants " + plants + ", trees " + data.treeInstances.Length + ", objects " + objects.object_output.placed);
		}
	}
}
