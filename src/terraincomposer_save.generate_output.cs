/*
 * Generates terrain output in resumable batches. Each call walks a prelayer's area from its
 * current row downward in steps. For every sample point it finds the terrain underneath and
 * samples slope, normal and height, or a slice terrain's height. It then maps the point to splat,
 * detail and heightmap cells and runs each layer's filters to write heights, splat weights, grass
 * density, tree instances or instantiated objects. Calls return early after a batch of rows, when
 * too many objects land in one row, or when a placed object opens a child prelayer on
 * prelayer_stack; the next call resumes from the saved position.
 */
using UnityEngine;
public partial class terraincomposer_save : MonoBehaviour {

	/// <summary>
	/// Handles up to generate_step+1 rows per call, starting at prelayer3.y. For example, with
	/// y=100, a step of 2 and generate_step=4, it covers rows 100, 98, 96, 94 and 92 and leaves y
	/// at 90. Results pass through shared fields such as preterrain, map_x, filter_value,
	/// subfilter_value, position and scale rather than through locals.
	/// </summary>
	public virtual void generate_output(prelayer_class prelayer3)
	{
		// counter_y starts from the saved y, so a call that follows an early return continues on
		// the row where the previous call stopped.
		prelayer3.counter_y=prelayer3.y;
		while (prelayer3.counter_y>=prelayer3.y-(generate_step*prelayer.prearea.step.y)) {
			generate_call_time = Time.realtimeSinceStartup;
			float yy=prelayer3.counter_y;
			// A row below the area's bottom edge, with half a unit of tolerance, means this
			// prelayer's area is finished.
			if (prelayer3.counter_y<(prelayer3.prearea.area.yMin-0.5f)) {
				// More than one entry on the stack means a child prelayer just finished. It is
				// popped, its area is recorded in area_stack, and prelayer switches back to the
				// parent, which resumes from the position held before the child started.
				if (prelayer_stack.Count>1)
				{
					if (line_output) line_generate(prelayer3.index);
					prelayer_stack.RemoveAt(prelayer_stack.Count-1);
					area_stack.Add(prelayer.prearea.area);
					prelayer=prelayers[prelayer_stack[prelayer_stack.Count-1]];
					return;
				}
				// World mode applies every terrain at once and ends generation. Otherwise only the
				// current terrain is applied, and reaching the last index ends generation.
				if (generate_world_mode){
					generate=false;
					for (int i=0; i<terrains.Count; i++)
						terrain_apply(terrains[i]);
				}
				else{
					if (prelayer3.count_terrain>=(terrains.Count-1))
						generate=false;
					terrain_apply(terrains[prelayer3.count_terrain]); 
				}
				// The export texture is written once per finished area. The file name gets the
				// terrain index appended only when there are several terrains. Raw heights are
				// written beside the image when heightmap output is on, and the texture is then
				// resized to zero.
				if (button_export) {
					export_texture.Apply();
					string file_temp= export_file;
					if (terrains.Count>1)
						file_temp+= "_"+prelayer.count_terrain;
					export_texture_to_file(export_path,file_temp,export_texture);
					if (heightmap_output)
						System.IO.File.WriteAllBytes(export_path+"/"+file_temp+".raw",export_bytes);
					export_texture.Resize(0,0);
					export_texture.Apply();
				}
				generate_time = Time.realtimeSinceStartup-generate_time_start;
				// When generation continues, the terrain counter advances and find_terrain decides
				// whether another terrain follows. If one does, it becomes preterrain and is
				// started; if not, generation stops.
				if (generate)
				{
					prelayer3.count_terrain++;
					if (find_terrain())
					{
						preterrain=terrains[prelayer3.count_terrain];
						generate_terrain_start();
					}
					else	generate=false;
				}
				// After the final terrain, line output is regenerated for prelayer index 0.
				if (!generate&&line_output)
					line_generate(0);	
				return;
			}
			// In world mode, or for a child prelayer (index above 0), the area can cross several
			// terrains. Each terrain's on_row flag records whether its rect contains the area's
			// left edge at this row.
			if (generate_world_mode||prelayer3.index>0) {
				for (int i=0; i<terrains.Count; i++) {
					if (terrains[i].rect.Contains(new Vector2(terrains[i].prearea.area.x,yy)))
						terrains[i].on_row=true;
					else
						terrains[i].on_row=false;
				}
			}
			// A fresh row starts at the area's left edge. A row resumed after a break starts at
			// the saved break_x_value offset.
			prelayer3.x=(prelayer3.prearea.area.x+prelayer3.break_x_value);
			// The 0.5 tolerance keeps the column at xMax despite float step accumulation. For
			// example, with x from 0 to 10 and a step of 2, the columns are 0, 2, 4, 6, 8 and 10.
			for (; prelayer3.x<=(prelayer3.prearea.area.xMax+0.5f); prelayer3.x+=prelayer3.prearea.step.x) {
				if (generate_error) {
					generate=false;
					return;
				}
				float xx=prelayer3.x;
				float yyy=prelayer3.counter_y;
				bool skip=false;
				// When the area may cross terrains, the point is skipped unless some terrain's
				// rect contains it, and the first such terrain becomes preterrain. In other cases
				// preterrain keeps the terrain set earlier.
				if (generate_world_mode||prelayer3.index>0)
				{
					skip=true;
					for (int i=0; i<terrains.Count; i++) {
						if (terrains[i].rect.Contains(new Vector2(xx,yyy)))
						{
							skip=false;
							preterrain=terrains[i];
							break;
						}
					}
				}
				if (skip)
					continue;
				// local_x and local_y are the unrotated terrain-relative position. The rotation
				// maps sample at this position, while everything else uses the rotated one.
				local_x=xx-preterrain.rect.x;
				local_y=yyy-preterrain.rect.y;
				// With rotation active, the sample point is turned around the area's center by
				// rotation.y before any terrain lookups.
				if (prelayer3.prearea.rotation_active)
				{
					Vector2 pixel_rot=calc_rotation_pixel(xx,yyy,prelayer3.prearea.center.x,prelayer3.prearea.center.y,prelayer3.prearea.rotation.y);
					xx=pixel_rot.x;
					yyy=pixel_rot.y;
				}
				local_x_rot=xx-preterrain.rect.x;
				local_y_rot=yyy-preterrain.rect.y;
				// Height is stored as a 0..1 fraction of the terrain's height. It is read from the
				// heightmap sample found by truncating local position divided by the heightmap
				// conversion.
				if(!slice_tool_active)
				{ 
					degree=calc_terrain_angle(preterrain,local_x_rot,local_y_rot,settings.smooth_angle);  // CALCULATE TERRAIN ANGLE
					if (measure_normal)
						normal=preterrain.terrain.terrainData.GetInterpolatedNormal(local_x_rot/preterrain.size.x,local_y_rot/preterrain.size.z); // CALCULATE TERRAIN NORMAL
					height=preterrain.terrain.terrainData.GetHeight((int)(local_x_rot/preterrain.heightmap_conversion.x),(int)(local_y_rot/preterrain.heightmap_conversion.y))/preterrain.size.y; 	// CALCULATE TERRAIN HEIGHT
				}  
				else
				{ 
					// In slice mode, height comes from the slice terrain at the offset position,
					// normalised by that terrain's height. Points outside the slice rect get
					// slice_tool_min_height.
					if (slice_tool_rect.Contains(new Vector2(xx-slice_tool_offset.x,yyy-slice_tool_offset.y)))
						height=slice_tool_terrain.terrainData.GetInterpolatedHeight((xx-slice_tool_terrain.transform.position.x-slice_tool_offset.x)/slice_tool_terrain.terrainData.size.x,
							                                                       (yyy-slice_tool_terrain.transform.position.z-slice_tool_offset.y)/slice_tool_terrain.terrainData.size.z)/slice_tool_terrain.terrainData.size.y;
					else
						height=slice_tool_min_height;
				} 
				// random_range is drawn once per sample point, in the range 0 to 1000.
				random_range=Random.Range(0,1000f);
				// Cell indices round the rotated local position by the world units per cell, then
				// clamp to 0..resolution-1. For example, local x 37.4 with a conversion of 2 gives
				// 18.7, which rounds to cell 19.
				if (color_output||splat_output){
					map_x=(int)Mathf.Round(local_x_rot/preterrain.splatmap_conversion.x); // CALCULATE COLORMAP X FROM TERRAIN
					map_y=(int)Mathf.Round(local_y_rot/preterrain.splatmap_conversion.y); // CALCULATE COLORMAP Z FROM TERRAIN
					if (map_y>preterrain.splatmap_resolution-1)
						map_y=(int)(preterrain.splatmap_resolution-1);
					else if (map_y<0)
						map_y=0;
					if (map_x>preterrain.splatmap_resolution-1)
						map_x=(int)(preterrain.splatmap_resolution-1);
					else if (map_x<0)					
						map_x=0;
				}
				// Detail map cells use the same rounding and clamping, against the detail
				// resolution.
				if (grass_output){
					detailmap_x=(int)Mathf.Round(local_x_rot/preterrain.detailmap_conversion.x); // CALCULATE DETAILMAP X FROM TERRAIN
					detailmap_y=(int)Mathf.Round(local_y_rot/preterrain.detailmap_conversion.y); // CALCULATE DETAILMAP Z FROM TERRAIN
					if (detailmap_x>preterrain.detail_resolution-1)
						detailmap_x=(int)(preterrain.detail_resolution-1);
					else if (detailmap_x<0)
						detailmap_x=0;
					if (detailmap_y>preterrain.detail_resolution-1)
						detailmap_y=(int)(preterrain.detail_resolution-1);
					else if (detailmap_y<0)					
						detailmap_y=0;
				}
				// Heightmap cells use the same rounding and clamping, against the heightmap
				// resolution.
				if (heightmap_output){
					heightmap_x=(int)Mathf.Round(local_x_rot/preterrain.heightmap_conversion.x); // CALCULATE HEIGHTMAP X FROM TERRAIN
					heightmap_y=(int)Mathf.Round(local_y_rot/preterrain.heightmap_conversion.y); // CALCULATE HEIGHTMAP Z FROM TERRAIN
					if (heightmap_y>preterrain.heightmap_resolution-1)
						heightmap_y=(int)(preterrain.heightmap_resolution-1);
					else if (heightmap_y<0)					
						heightmap_y=0;
					if (heightmap_x>preterrain.heightmap_resolution-1)
						heightmap_x=(int)(preterrain.heightmap_resolution-1);
					else if (heightmap_x<0)
						heightmap_x=0;
				}
				// filter_value and filter_strength are reset for every layer, so each layer's
				// filters start from 0 and full strength.
				for (int l=0; l<prelayer3.layer.Count; l++) {
					current_layer=prelayer3.layer[l];
					filter_value=0;
					filter_strength=1;
					// layer_x and layer_y are snapped back to the world position of the layer's
					// output cell, so filters sample at the cell's position. For example,
					// heightmap cell 19 with a conversion of 2 gives 38. Tree and object layers
					// use the exact rotated position.
					if (current_layer.output == layer_output_enum.heightmap){
						layer_x=heightmap_x*preterrain.heightmap_conversion.x;
						layer_y=heightmap_y*preterrain.heightmap_conversion.y; 
					}
					else if (current_layer.output == layer_output_enum.color||current_layer.output == layer_output_enum.splat){
						layer_x=map_x*preterrain.splatmap_conversion.x;
						layer_y=map_y*preterrain.splatmap_conversion.y; 
					}
					else if (current_layer.output == layer_output_enum.grass){
						layer_x=detailmap_x*preterrain.detailmap_conversion.x;
						layer_y=detailmap_y*preterrain.detailmap_conversion.y; 
					}
					else
					{
						layer_x=local_x_rot;
						layer_y=local_y_rot;
					}
						
					// The layer's filters run in list order on the rotated world position, note
					// the order y, x.
					for (int y=0; y<current_layer.prefilter.filter_index.Count; y++) // CALCULATE FILTER
					{
						calc_filter_value(filter[current_layer.prefilter.filter_index[y]],yyy,xx);
					}
					switch (current_layer.output) {
					case layer_output_enum.tree:
						// Trees need a positive strength. Samples within one step of the terrain's
						// low x edge or high z edge are skipped, as are layers with no tree
						// entries.
						if (subfilter_value*current_layer.strength>0){
							if (local_x_rot<prelayer3.prearea.step.x) continue;
							if (local_y_rot>preterrain.size.z-prelayer3.prearea.step.y) continue;
							if (current_layer.tree_output.tree.Count==0) continue;
							TreeInstance tree = new TreeInstance();
							float tree_width;
							bool place_object=true;
							
							// CALCULATE VALUE
							int value=Mathf.FloorToInt(current_layer.tree_output.tree_value.curve.Evaluate(filter_value)*current_layer.tree_output.tree.Count);
							if (value>current_layer.tree_output.tree.Count-1){
								value=current_layer.tree_output.tree.Count-1;}
							if (value<0)
								value=0;
							
							tree_class tree_prefab=current_layer.tree_output.tree[value];
							tree.prototypeIndex=tree_prefab.prototypeindex;
							// OUTPUT STRENGTH
							random_range2=Random.Range(0,1f);
							if (settings.resolution_density){
								if (random_range2>(subfilter_value*current_layer.strength*filter_strength/(prelayer3.prearea.resolution*settings.resolution_density_conversion*(prelayer3.prearea.resolution*settings.resolution_density_conversion))))
									continue;
							}else{
								if (random_range2>(subfilter_value*current_layer.strength*filter_strength))
									continue;
							}
							// CALCULATE FILTER
							filter_value=0;
							for (int y=0; y<tree_prefab.prefilter.filter_index.Count; y++) 
							{
								calc_filter_value(filter[tree_prefab.prefilter.filter_index[y]],yyy,xx);
							}
														
							// CALCULATE HEIGHT
							float height_spread=tree_prefab.height_end-tree_prefab.height_start;
							float height_calc=height_spread*filter_value;
							float tree_height=height_calc+tree_prefab.height_start;
							
							// WIDTH
							float width_spread=tree_prefab.width_end-tree_prefab.width_start;
							// The width window centres on the same fraction of the width range and
							// widens by unlink times height_calc on each side, clamped to the
							// range. For example, width 1..2 and height 1..3 at 0.25 with unlink
							// 0.2 gives 1.15..1.35.
							float width_value=(((width_spread)*(height_spread==0?0:height_calc/height_spread))-(tree_prefab.unlink)*height_calc)+tree_prefab.width_start;
							if (width_value<tree_prefab.width_start)
								width_value=tree_prefab.width_start;
							
							float width_value2=(((width_spread)*(height_spread==0?0:height_calc/height_spread))+(tree_prefab.unlink)*height_calc)+tree_prefab.width_start;
							if (width_value2>tree_prefab.width_end)
								width_value2=tree_prefab.width_end;
							
							tree_width=Random.Range(width_value,width_value2);
							
							scale=new Vector3(tree_width,tree_height,tree_width);
							
							// CALCULATE POSITION
							float x_range=Random.Range(-prelayer3.prearea.step.x/2,prelayer.prearea.step.x/2);
							float y_range=Random.Range(-prelayer3.prearea.step.y/2,prelayer.prearea.step.y/2);
							float height=preterrain.terrain.terrainData.GetInterpolatedHeight((local_x_rot+x_range)/preterrain.size.x,(local_y_rot+y_range)/preterrain.size.z);
							position=new Vector3(local_x_rot+x_range,height,local_y_rot+y_range);
							
							// CALCULATE MIN DISTANCE 
							if (tree_prefab.distance_level!=distance_level_enum.This||tree_prefab.min_distance.x!=0||tree_prefab.min_distance.z!=0||tree_prefab.min_distance.y!=0){
								object_info.position=position;
								object_info.min_distance=tree_prefab.min_distance;
								if (tree_prefab.distance_include_scale)
									object_info.min_distance=new Vector3(object_info.min_distance.x*scale.x,object_info.min_distance.y*scale.y,object_info.min_distance.z*scale.z);
								if (tree_prefab.distance_include_scale_group)
									object_info.min_distance=object_info.min_distance*current_layer.tree_output.scale;
								object_info.distance_rotation=tree_prefab.distance_rotation_mode;
								object_info.distance_mode=tree_prefab.distance_mode;
								distance_level_enum distance_level=tree_prefab.distance_level;
								if (distance_level==distance_level_enum.This)
									place_object=check_object_distance(tree_prefab.objects_placed);
								else if (distance_level==distance_level_enum.Layer)
									place_object=check_object_distance(current_layer.objects_placed);
								else if (distance_level==distance_level_enum.LayerLevel)
									place_object=check_object_distance(prelayer3.objects_placed);
								else if (distance_level==distance_level_enum.Global)
									place_object=check_object_distance(objects_placed);
							}
							
							if (place_object) {
								// TreeInstance positions are fractions of terrain size, so each
								// axis is divided by the terrain's size.
								tree.position = new Vector3(position.x/preterrain.size.x,position.y/preterrain.size.y,position.z/preterrain.size.z);
								
								// A curve on subfilter_value picks a color range, and a random
								// color is drawn from it. Without ranges, tree_color keeps its
								// earlier value.
								if (tree_prefab.precolor_range.color_range.Count!=0) {
									// CALCULATE COLOR
									int value2=Mathf.FloorToInt(tree_prefab.precolor_range.color_range_value.curve.Evaluate(subfilter_value)*tree_prefab.precolor_range.color_range.Count);
									if (value2>tree_prefab.precolor_range.color_range.Count-1)
										value2=tree_prefab.precolor_range.color_range.Count-1;
									color_range_class color_range=tree_prefab.precolor_range.color_range[value2];
									tree_color=random_color_from_range(color_range.color_start,color_range.color_end);
								}
								tree.color=tree_color;
								tree.lightmapColor=tree.color;
								tree.heightScale=scale.y*current_layer.tree_output.scale;
								tree.widthScale=scale.x*current_layer.tree_output.scale;
								// The instance is collected on preterrain.tree_instances, and the
								// tree's placement counter rises.
								preterrain.tree_instances.Add(tree);
								tree_prefab.placed++;
								prelayer.layer[l].tree_output.placed++;
								}
						}
						// continue skips the splat write after the switch, since tree layers do
						// not touch splat weights.
						continue;
					case layer_output_enum.grass: 
						// Each grass entry's value is scaled by grass_density and strength, then
						// truncated into the detail cell. For example, 0.9 becomes 0. The grass
						// array is zeroed afterwards so the next sample starts clean.
						if (subfilter_value*current_layer.strength>0){
							if (settings.resolution_density){
								for (int i=0; i<preterrain.grass.Length; i++) 
									preterrain.grass_detail[i].detail[detailmap_y,detailmap_x]=(int)(preterrain.grass[i]*settings.grass_density*(subfilter_value*current_layer.strength*filter_strength/(prelayer3.prearea.resolution*settings.resolution_density_conversion*(prelayer3.prearea.resolution*settings.resolution_density_conversion))));
							}else{
								for (int i=0; i<preterrain.grass.Length; i++) 
									preterrain.grass_detail[i].detail[detailmap_y,detailmap_x]=(int)(preterrain.grass[i]*settings.grass_density*subfilter_value*current_layer.strength*filter_strength);
							}
						}
						for (count_value=0; count_value<preterrain.grass.Length; count_value++) 
							preterrain.grass[count_value]=0;
						continue;
					case layer_output_enum.@object: 
						// Objects use the same edge and empty-list skips as trees, but the
						// strength test here includes filter_strength.
						if (subfilter_value*current_layer.strength*filter_strength>0){
							if (local_x_rot<prelayer3.prearea.step.x) continue;
							if (local_y_rot>preterrain.size.z-prelayer3.prearea.step.y) continue;
							if (current_layer.object_output.@object.Count==0) continue;
							// In line placement mode nothing is instantiated. When the image's red
							// channel matches the first line's color, the point is stored into the
							// reference's line at index blue×255, for example blue 0.2 gives index
							// 51.
							if (current_layer.object_output.object_mode==object_mode_enum.LinePlacement){ // LINE PLACEMENT
								Color linecolor=calc_image_value(current_layer.object_output.line_placement.preimage,local_x_rot,local_y_rot);
								if (linecolor[0]==current_layer.object_output.line_placement.line_list[0].color[0])
									if (current_layer.object_output.placed_reference!=null){
										height_interpolated=preterrain.terrain.terrainData.GetInterpolatedHeight(local_x_rot/preterrain.size.x,local_y_rot/preterrain.size.z);
										current_layer.object_output.placed_reference.line_placement.line_list[0].points[(int)(linecolor[2]*255)]=new Vector3(xx,height_interpolated,yyy);
									}
								continue;
							}
							// The object is chosen by curve and clamped the same way as trees.
							int object_index=Mathf.FloorToInt(current_layer.object_output.object_value.curve.Evaluate(filter_value)*current_layer.object_output.@object.Count);
							if (object_index>current_layer.object_output.@object.Count-1){
								object_index=current_layer.object_output.@object.Count-1;
							}
							if (object_index<0)
								object_index=0;
							
							object_class object_prefab=current_layer.object_output.@object[object_index];	

							// The object is skipped once it reaches place_max in this prelayer, or
							// when it has no prefab.
							if (object_prefab.place_maximum&&object_prefab.placed_prelayer>=object_prefab.place_max){
								continue;}
							if (!object_prefab.object1){
								continue;}
							
							// OUTPUT STRENGTH
							random_range2=Random.Range(0,1f);
							if (settings.resolution_density){
								if (random_range2>(subfilter_value*current_layer.strength*filter_strength/(prelayer3.prearea.resolution*settings.resolution_density_conversion*(prelayer3.prearea.resolution*settings.resolution_density_conversion))))
									continue;
							}else{
								if (random_range2>(subfilter_value*current_layer.strength*filter_strength))
									continue;
							}
							
							place_object=true;
							Vector3 rotation=new Vector3();
							// The position starts at the rotated world point with y at 0. A random
							// offset from position_start..position_end is added per axis.
							position=new Vector3(xx,0,yyy);
							Vector3 randompos=new Vector3();
							// POSITION RANGE
							Vector3 position_start=object_prefab.position_start;
							Vector3 position_end=object_prefab.position_end;
							randompos.x=Random.Range(position_start.x,position_end.x);
							randompos.y=Random.Range(position_start.y,position_end.y);
							randompos.z=Random.Range(position_start.z,position_end.z);
							
							position+=randompos;
							
							
							// TERRAIN ROTATE
							if (object_prefab.terrain_rotate){
								Vector3 normal_interpolated=preterrain.terrain.terrainData.GetInterpolatedNormal((local_x_rot+randompos.x)/preterrain.size.x,(local_y_rot+randompos.z)/preterrain.size.z);
								normal_interpolated.x=normal_interpolated.x/3*2;
								normal_interpolated.z=normal_interpolated.z/3*2;
								rotation=Quaternion.LookRotation(normal_interpolated).eulerAngles;
								rotation.x+=90;
							}
							
							// OBJECT ROTATION
							if (!object_prefab.rotation_map.active&&!current_layer.object_output.rotation_map.active)
							{ // NO ROTATION MAP
								// Without rotation maps, random per-axis angles are added, plus
								// parent_rotation, which set_object_child fills when a parent
								// object is placed.
								rotation.x+=Random.Range(object_prefab.rotation_start.x,object_prefab.rotation_end.x);
								rotation.y+=Random.Range(object_prefab.rotation_start.y,object_prefab.rotation_end.y);
								rotation.z+=Random.Range(object_prefab.rotation_start.z,object_prefab.rotation_end.z);
								rotation+=object_prefab.parent_rotation;
							}
							else // GET VALUE FROM IMAGE
							{ 
								// With a rotation map, the layer's map takes precedence over the
								// object's. It is sampled at the unrotated local position and
								// replaces only the y angle.
								Color color;
								if (current_layer.object_output.rotation_map.active){
									color=calc_image_value(current_layer.object_output.rotation_map.preimage,local_x,local_y);
									rotation.y=current_layer.object_output.rotation_map.calc_rotation(color);
								}
								else{
									color=calc_image_value(object_prefab.rotation_map.preimage,local_x,local_y);
									rotation.y=object_prefab.rotation_map.calc_rotation(color);
								}
							}
							
							// LOOK AT PARENT
							if (object_prefab.look_at_parent) 
								rotation.y=Quaternion.LookRotation(new Vector3(prelayer3.prearea.area.center.x,0,prelayer3.prearea.area.center.y)-position).eulerAngles.y;
							
							// ROTATE STEPS
							if (object_prefab.rotation_steps){
								if (object_prefab.rotation_step.x!=0)
									rotation.x=Mathf.Round(rotation.x/object_prefab.rotation_step.x)*object_prefab.rotation_step.x;
								if (object_prefab.rotation_step.y!=0)
									rotation.y=Mathf.Round(rotation.y/object_prefab.rotation_step.y)*object_prefab.rotation_step.y;
								if (object_prefab.rotation_step.z!=0)
									rotation.z=Mathf.Round(rotation.z/object_prefab.rotation_step.z)*object_prefab.rotation_step.z;
							}
							
							// GROUP ROTATION
							if (current_layer.object_output.group_rotation) {// CHECK IF TANGENT ALREADY EXIST and get tangent
								// check_object_rotate returns the index of an already placed
								// object within the rotation distance, or -1. In the first case
								// that object's rotation is copied.
								int objects_placed_count=check_object_rotate(current_layer.object_output.objects_placed,current_layer.object_output.objects_placed_rot,position,
									                                            (int) current_layer.object_output.min_distance_x_rot,(int) current_layer.object_output.min_distance_z_rot);
								
								// SET NEW ROTATION
								if (objects_placed_count!=-1){
									rotation=current_layer.object_output.objects_placed_rot[objects_placed_count];
									if (current_layer.object_output.group_rotation_steps){
										if (current_layer.object_output.group_rotation_step.x!=0)
											rotation.x+=Mathf.Round(Random.Range(0,360/current_layer.object_output.group_rotation_step.x))*current_layer.object_output.group_rotation_step.x;
										if (current_layer.object_output.group_rotation_step.y!=0)
											rotation.y+=Mathf.Round(Random.Range(0,360/current_layer.object_output.group_rotation_step.y))*current_layer.object_output.group_rotation_step.y;
										if (current_layer.object_output.group_rotation_step.z!=0)
											rotation.z+=Mathf.Round(Random.Range(0,360/current_layer.object_output.group_rotation_step.z))*current_layer.object_output.group_rotation_step.z;
										
									}
								}
							}
							
							// TERRAIN HEIGHT
							if (object_prefab.terrain_height){
								// terrain_height replaces y with terrain height plus the terrain's
								// own y position plus the random y offset.
								height_interpolated=preterrain.terrain.terrainData.GetInterpolatedHeight((local_x_rot+randompos.x)/preterrain.size.x, (local_y_rot+randompos.z)/preterrain.size.z);
								position.y=height_interpolated+preterrain.terrain.transform.position.y+randompos.y;
							} 
							// CALCULATE SCALE
							scale.x=Random.Range(object_prefab.scale_start.x,object_prefab.scale_end.x);
							
							// X-YZ RELATION
							float scalex_spread=object_prefab.scale_end.x-object_prefab.scale_start.x;
							float scalex_calc=scale.x-object_prefab.scale_start.x;
							float scalex_value=scalex_spread==0?0:scalex_calc/scalex_spread;
							// SCALE Y
							float scaley_spread=object_prefab.scale_end.y-object_prefab.scale_start.y;
							float scaley_value=scaley_spread*scalex_value-(object_prefab.unlink_y)*scalex_calc+object_prefab.scale_start.y;
							if (scaley_value<object_prefab.scale_start.y)
								scaley_value=object_prefab.scale_start.y;
							float scaley_value2=scaley_spread*scalex_value+(object_prefab.unlink_y)*scalex_calc+object_prefab.scale_start.y;
							if (scaley_value2>object_prefab.scale_end.y)
								scaley_value2=object_prefab.scale_end.y;
							
							scale.y=Random.Range(scaley_value,scaley_value2);
							
							// SCALE Z
							
							float scalez_spread=object_prefab.scale_end.z-object_prefab.scale_start.z;
							float scalez_value=scalez_spread*scalex_value-(object_prefab.unlink_z)*scalex_calc+object_prefab.scale_start.z;
							if (scalez_value<object_prefab.scale_start.z)
								scalez_value=object_prefab.scale_start.z;
							float scalez_value2=scalez_spread*scalex_value+(object_prefab.unlink_z)*scalex_calc+object_prefab.scale_start.z;
							if (scalez_value2>object_prefab.scale_end.z)
								scalez_value2=object_prefab.scale_end.z;
							
							scale.z=Random.Range(scalez_value,scalez_value2);
							
							
							// CALCULATE MIN DISTANCE 
							
							
							if (object_prefab.distance_level!=distance_level_enum.This||object_prefab.min_distance.x!=0||object_prefab.min_distance.z!=0||object_prefab.min_distance.y!=0)
							{
								object_info.position=position;
								object_info.rotation=rotation;
								object_info.min_distance=object_prefab.min_distance;
								if (object_prefab.distance_include_scale)
									object_info.min_distance=new Vector3(object_info.min_distance.x*scale.x,object_info.min_distance.y*scale.y,object_info.min_distance.z*scale.z);
								
								if (object_prefab.distance_include_scale_group)
									object_info.min_distance=object_info.min_distance*current_layer.object_output.scale;
								
								
								object_info.distance_rotation=object_prefab.distance_rotation_mode;
								object_info.distance_mode=object_prefab.distance_mode;
								
								
								distance_level_enum distance_level=object_prefab.distance_level;
								if (distance_level==distance_level_enum.This)
									place_object=check_object_distance(object_prefab.objects_placed);
								else if (distance_level==distance_level_enum.Layer)
									place_object=check_object_distance(current_layer.objects_placed);
								else if (distance_level==distance_level_enum.LayerLevel)
										place_object=check_object_distance(prelayer3.objects_placed);
								else if (distance_level==distance_level_enum.Global)
									place_object=check_object_distance(objects_placed);
								
							}
							
							// GROUP SCALE
							scale*=current_layer.object_output.scale;
							
							if (place_object) {
								
								GameObject object_temp=(GameObject)Object.Instantiate(object_prefab.object1,position,Quaternion.Euler(rotation));
								
								object_temp.transform.localScale=scale;
								int combine_condition=0;
								
								// SET PARENT & MATERIALS 
								if (object_prefab.object_material.active) combine_condition=object_prefab.object_material.set_material(object_temp,0);
								
								// COMBINE CHILDREN
								if (object_prefab.mesh_combine!=0){
									// A combine group restarts when its counter reaches
									// mesh_combine, or on the first placement in this prelayer
									// unless combine_total is set. For example, mesh_combine 50
									// starts a new group every 50 objects.
									if (object_prefab.object_material.combine_count[combine_condition]>=object_prefab.mesh_combine||!object_prefab.combine_total&&object_prefab.placed_prelayer==0)
										object_prefab.object_material.combine_count[combine_condition]=0;
									// A new group is an instance of Combine_Children named after
									// the prefab or combine_parent_name. It gets a _mat suffix
									// when there are several materials and sits under the object's
									// parent.
									if (object_prefab.object_material.combine_count[combine_condition]==0){
										string mat_name=null; // WHEN MORE OBJECT-MATS ADD MAT_NAME 
										if (object_prefab.object_material.material.Count>1)
											mat_name="_mat"+combine_condition;
										object_prefab.object_material.combine_parent[combine_condition]=(GameObject)Object.Instantiate(Combine_Children);
										if (object_prefab.combine_parent_name==string.Empty)
											object_prefab.object_material.combine_parent[combine_condition].name=object_prefab.object1.name+mat_name; // combine_group
										else
											object_prefab.object_material.combine_parent[combine_condition].name=object_prefab.combine_parent_name+mat_name; // combine_group
										object_prefab.object_material.combine_parent[combine_condition].transform.parent=object_prefab.parent;
									}
									object_temp.transform.parent = object_prefab.object_material.combine_parent[combine_condition].transform;
								}	
								else object_temp.transform.parent=object_prefab.parent;	
								// The counter advances even without combining, so set_material
								// slots are counted either way.
								object_prefab.object_material.combine_count[combine_condition]++;
								
								object_temp.name=object_prefab.object1.name+"_"+object_prefab.placed;
								
								// OBJECT GROUP ROTATION
								if (current_layer.object_output.@object.Count>1) {
									current_layer.object_output.objects_placed.Add(position);
									if (current_layer.object_output.group_rotation)
										current_layer.object_output.objects_placed_rot.Add(rotation);
								}
								
								object_prefab.placed++;
								object_prefab.placed_prelayer++;
								current_layer.object_output.placed++;
								row_object_count++;
								// object2 holds the last instance, whose transform
								// set_object_child hands to child objects.
								object_prefab.object2=object_temp;
								
								if (object_prefab.prelayer_created)
								{
									// When the object owns an active child prelayer, the resume
									// point is saved as the next column, or the next row at the
									// row's end. The child is then pushed and becomes prelayer.
									if (prelayers[object_prefab.prelayer_index].prearea.active){
										set_object_child(object_prefab, rotation);
										
										// HOLD LAST PLACED
										prelayer3.x+=prelayer3.prearea.step.x;
										prelayer3.y=prelayer3.counter_y;
										if (prelayer3.x<=prelayer.prearea.area.xMax)
											prelayer3.break_x_value=(prelayer3.x-prelayer3.prearea.area.x);
										else {
											prelayer3.y-=prelayer3.prearea.step.y;
											prelayer3.break_x_value=0;
										}
										
										prelayer_stack.Add(object_prefab.prelayer_index);
										prelayer=prelayers[prelayer_stack[prelayer_stack.Count-1]];
										// The child's area is area_old offset by the instance's
										// position and scaled by its x and z scale. It is rotated
										// only when rotation.y is nonzero.
										prelayer.prearea.area.x=position.x+prelayer.prearea.area_old.x;
										prelayer.prearea.area.y=position.z+prelayer.prearea.area_old.y;
										prelayer.prearea.area.width=prelayer.prearea.area_old.width*scale.x;							
										prelayer.prearea.area.height=prelayer.prearea.area_old.height*scale.z;
										if (rotation.y!=0) {
											prelayer.prearea.rotation=rotation;
											prelayer.prearea.rotation_active=true;
										}
										else prelayer.prearea.rotation_active=false;
										// The child's step is half the diagonal of step_old. For
										// example, 4 and 3 give 5, so the step is 2.5 on both
										// axes. Its scan starts at the child area's top edge, and
										// the return lets the next call generate it.
										prelayer.prearea.step.y=(Mathf.Sqrt(Mathf.Pow(prelayer.prearea.step_old.x,2)+Mathf.Pow(prelayer.prearea.step_old.y,2)))/2;
										prelayer.prearea.step.x=prelayer.prearea.step.y;
										prelayer.prearea.center=new Vector2(position.x,position.z);
										prelayer.y=prelayer.prearea.area.yMax;
										return;
									}
								}
							}
						}
						continue;
					case layer_output_enum.heightmap:
						// The heightmap cell is overwritten, not accumulated, by filter_value
						// times subfilter_value times strength.
						preterrain.heights[heightmap_y,heightmap_x]=filter_value*subfilter_value*current_layer.strength; // WRITE TO HEIGHTMAP
						break;
					}
					// Stitching at the last splat row copies weights from row 0 of the
					// neighbouring terrain just beyond, and at column 0 from the neighbour's last
					// column. Otherwise the sample's splat values are added, and the splat array
					// is then cleared.
					if (current_layer.output == layer_output_enum.color || current_layer.output == layer_output_enum.splat) {
						bool stitched=false;
						if (current_layer.stitch){
							if (map_y==preterrain.splatmap_resolution-1){
								for (int i=0; i<terrains.Count; i++) {
									if (terrains[i].rect.Contains(new Vector2(preterrain.rect.center.x,yyy+preterrain.splatmap_conversion.y))){
										if (i==preterrain.index) continue;
										for (int iii=0; iii<preterrain.splat_length; iii++)
											preterrain.splat_layer[iii]=get_terrain_alpha(terrains[i],(int)(map_x*(terrains[i].splatmap_resolution/preterrain.splatmap_resolution)),0,iii);
										stitched=true;
										break;
									}
								}
							} 
							else if (map_x==0){
								for (int i=0; i<terrains.Count; i++) {		
									if (i==preterrain.index) continue;					
									if (terrains[i].rect.Contains(new Vector2(xx-preterrain.splatmap_conversion.x,preterrain.rect.center.y))){
										for (int iii=0; iii<preterrain.splat_length; iii++)
											preterrain.splat_layer[iii]=get_terrain_alpha(terrains[i],(int)(terrains[i].splatmap_resolution-1),(int)(map_y*(terrains[i].splatmap_resolution/preterrain.splatmap_resolution)),iii);
										stitched=true;
										break;
									}
								}
							}
						}
						if (stitched==false)
							for (int iii=0; iii<preterrain.splat.Length; iii++) // WRITE TO SPLAT
								preterrain.splat_layer[iii]=preterrain.splat_layer[iii]+preterrain.splat[iii];
						for (count_value=0; count_value<preterrain.splat.Length; count_value++) 
							preterrain.splat[count_value]=0;
					}
				}
				// Export color takes the first three splat weights times export_color and clears
				// them. With heightmap output, the 16-bit height is split into high and low bytes,
				// stored in green and blue.
				if (button_export) {
					Color export_color_temp=new Color();
					if (color_output||splat_output){
						for (count_value=0; count_value<3; count_value++) 
						{
							export_color_temp[count_value]=(preterrain.splat_layer[count_value])*export_color[count_value];
							preterrain.splat_layer[count_value]=0;
						}
					}
					if (heightmap_output) {
						convert_16to8_bit(preterrain.heights[heightmap_y,heightmap_x]);
						export_color_temp[0]=0;
						export_color_temp[1]=byte_hi*1f/255;
						export_color_temp[2]=byte_lo*1f/255;
						export_color_temp[3]=0;
						// The raw heights use two bytes per sample, high byte first, with rows
						// as wide as the heightmap.
						export_bytes[heightmap_x*2+heightmap_y*(int)preterrain.heightmap_resolution*2]=(byte)byte_hi;
						export_bytes[heightmap_x*2+1+heightmap_y*(int)preterrain.heightmap_resolution*2]=(byte)byte_lo;						
					}
					// The pixel goes to the splat cell when color or splat output is on, else to
					// the heightmap cell.
					export_texture.SetPixel(color_output||splat_output?map_x:heightmap_x,color_output||splat_output?map_y:heightmap_y,export_color_temp);
				}
				else	{
					// Without export, splat weights are packed four per alpha texture and written
					// at the map cell, then cleared. For example, 8 weights fill 2 textures.
					Color splat_color=new Color();
					int splat_steps=preterrain.splat_layer.Length/4;
					for (int i=0; i<splat_steps; i++) {
						for (count_value=0; count_value<4; count_value++){
							splat_color[count_value]=preterrain.splat_layer[i*4+count_value];
							preterrain.splat_layer[i*4+count_value]=0;
						}
						preterrain.splat_alpha[i].SetPixel(map_x,map_y,splat_color);
					}
				}
				
				// BREAK AT MAX ROW COUNT COMBINE MESHES
				if (row_object_count>break_x_step){
					prelayer3.break_x_value=(prelayer3.x-prelayer3.prearea.area.x)+prelayer3.prearea.step.x;
					row_object_count=0;
					break_x=true;
					prelayer3.y=prelayer3.counter_y;
					return;	
				}	
			}
			// At row end, the break state and object count are reset and the scan moves down one
			// step.
			break_x=false;
			prelayer3.break_x_value=0;
			row_object_count=0;
			prelayer3.counter_y-=prelayer.prearea.step.y;
		}
		// After the batch, y skips past every row processed. counter_y then starts there on the
		// next call.
		prelayer3.y-=(generate_step+1)*prelayer.prearea.step.y;
		generate_time = Time.realtimeSinceStartup-generate_time_start;
	}
	/// <summary>
	/// Passes the parent's rotation to each child object and, unless place_maximum_total is set,
	/// resets its per-prelayer count. The parent is moved under the last placed instance only when
	/// the child has no parent or one set here before.
	/// </summary>
	public virtual void set_object_child(object_class @object, Vector3 rotation){
		for (int i=0; i<@object.object_child.Count; i++) {
			@object.object_child[i].parent_rotation=rotation;
			if (@object.object_child[i].place_maximum_total==false)
				@object.object_child[i].placed_prelayer=0;
			if (!@object.object_child[i].parent||@object.object_child[i].parent_set){
				@object.object_child[i].parent=@object.object2.transform;
				@object.object_child[i].parent_set=true;
			}	
		}
	}
}
