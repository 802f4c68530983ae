using UnityEngine;
using Xunit;

// UnityEngine.Random and the GameObject registry are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class generation_tests
{
	[Fact]
	public void heightmap_follows_image()
	{
		Terrain terrain = example_host.make_terrain("heightmap", 0);
		terraincomposer_save script = example_host.make_component(terrain);
		example_host.add_layer(script, layer_output_enum.heightmap, filter_type_enum.Image);
		script.filter[0].preimage.image.Add(example_host.gradient(33));
		script.heightmap_output = true;
		Assert.Equal(1, example_host.run(script));
		for (int x = 0; x < 33; x++) Assert.Equal(x*10/32f, terrain.terrainData.GetHeight(x, 7), 3);
	}
}
