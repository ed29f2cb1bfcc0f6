/*
 * Places, seeds and depth-sorts the chunks of a floor that grows to the right. GetOption gathers
 * per-chunk flags into a dictionary: snap point, random, record, bonus and clone distances, and
 * difficulty. GenerateSomeOne picks a prefab group from those flags. ReadyForCreateChunk advances
 * the distance thresholds from what a planned chunk reports, and PostCreateChunk adds each chunk's
 * width to the generated distance. New chunks attach to the right of chunks.First, the newest, and
 * get depths that do not overlap it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FloorStreamGeneration : GenerationStream {
	public bool isNeedStartPlace = true;

	public double bonusDistanceGeneration;	// Bonus in every N m
	public double cloneDistanceGeneration;	// Copy BLOCK in every N m
	public int randomSeed;

	protected System.Random _random;


	const  float SORT_LAYER_SIZE = 2f;
	const  float SORT_XY_WEIGHT  = 0.01f;	// = 1/100

	private double _distanceGeneration;

	// Specific
	private double _bonusDistanceGeneration;
	/// <summary>
	/// Running thresholds that start at the configured interval and grow by it each time the
	/// matching place is generated.
	/// </summary>
	private double _cloneDistanceGeneration;
	private bool   _isNeedRecordPlace = true;

	public static readonly string SNAP_FLOOR_POINT = "SnapFloorPoint";

	#region INIT

	protected override void Init () {
		_bonusDistanceGeneration = bonusDistanceGeneration;
		_cloneDistanceGeneration = cloneDistanceGeneration;

		_distanceGeneration		 = 0;
	}

	protected override void PositionableChunk (GenerationStream.Chunk chunk) {
		if (!isChunkEmpty) {
			var chunkLast = chunks.First.Value;
			// Aligns the new chunk's connect-bounds left edge with the newest chunk's right edge.
			// Example: the newest chunk at x 0 with center 100 and extents 100 ends at 200. A
			// chunk with center 50 and extents 50 goes to 0+100+50+100-50 = 200, so its left edge
			// is 200+50-50 = 200.
			chunk.container.position = new Vector3 (
				chunkLast.container.transform.position.x + 
				chunkLast.connectBounds.extents.x + 
				chunk.connectBounds.extents.x +
				chunkLast.connectBounds.center.x -
				chunk.connectBounds.center.x, 0, 0);
		}
		else {
			chunk.container.position = Vector3.zero;
		}
	}

	// In Update thread, for free use streaming manager
	protected override Dictionary<string, object> GetOption() {
		Dictionary<string, object> option = new Dictionary<string, object>();

		// Third Best Snap
		if (!isChunkEmpty) {
			var snapFloor		= chunks.First.Value.objects.FirstOrDefault(x => x.altGroupId == "SnapFloor");
			var strongSnapFloor = chunks.First.Value.objects.FirstOrDefault(x => x.altGroupId == "StrongSnapFloor");
			// The snap floor lying farther right wins; on a tie the strong one is used.
			if ((snapFloor != null && strongSnapFloor == null) || 
				(snapFloor != null && strongSnapFloor != null && snapFloor.localBounds.max.x > strongSnapFloor.localBounds.max.x)) {
				option.Add(SNAP_FLOOR_POINT, snapFloor.localBounds.max);
			}
			else if (strongSnapFloor != null) {
				option.Add(SNAP_FLOOR_POINT, strongSnapFloor.localBounds.max);
			}
		}

		if (_random != null) {
			option.Add(GenerationManager.FLAG_RANDOM,  _random);
		}

		option.Add("isNetwork",  Reference.network.isSelectNetwork);
		// A record place is offered only offline, only once per run, and only when a stored record
		// exists and the current distance has passed it.
		option.Add("isNeedRecordPlace",  !Reference.network.isSelectNetwork && Reference.storage.distanceRecord > 0 && Reference.storage.distance > Reference.storage.distanceRecord && _isNeedRecordPlace);
		option.Add("difficultFactor",  Reference.level.difficultFactor);
		option.Add("biomassaCounterTime",  Reference.level.biomassaCounterTime);

		option.Add("isNeedClonePlace",  Reference.storage.distance >= _cloneDistanceGeneration);
		option.Add("isNeedBonusPlace",  Reference.storage.distance >= _bonusDistanceGeneration);

		return option;
	}

	#endregion



	#region GENERATION

	// Filter generate objects
	public override void GenerateSomeOne(GenerationState state) {

		// Group 1's weight falls as difficulty rises: factor 2 gives 2, and factor 4 gives 1.
		setting.prefabs[1].chance = 4 / state.GetOption<float>("difficultFactor");

		// The start place takes group 0 until it is built; after that a pending bonus or record
		// place forces group 1, and otherwise a weighted draw decides. A result of -1 skips
		// setting the index.
		int newElement = isNeedStartPlace ? 0 : (_IsNeedPlaceSpecial(state) ? 1 : _GetRandomElement(state.random, setting.prefabs));

		if (newElement >= 0) {
			state.SetGenerationPrefabsIndex(state, newElement);
		}
	}

	public override bool ProcessingConnectBounds(GenerationObject obj) {
		return obj.altGroupId == "SnapFloor" || obj.altGroupId == "StrongSnapFloor";
	}


	// Info
	public double distanceGeneration { get { return _distanceGeneration; } }

	// ++m by distance
	private bool _IsNeedPlaceSpecial(GenerationState state) {
		return state.GetOption<bool>("isNeedBonusPlace") || state.GetOption<bool>("isNeedRecordPlace");
	}

	protected override void PostCreateChunk(GenerationStream.Chunk chunk) {
		_distanceGeneration += chunk.bounds.size.x;
		Reference.level.RefreshDifficultAndBiomassaCounter();
	}

	public override void ReadyForCreateChunk(GenerationState state) {
		// Specific when game start, disable generate start place
		if (isNeedStartPlace) {
			// Cleared once the start place appears in the state's stack, so later chunks stop
			// choosing group 0.
			isNeedStartPlace = !state.stack.Any(p => p.obj.nameId == "StartPlace");
		}


		// Specific for update single state tick
		Reference.level.biomassaCounterTime -= state.GetOption<int>("biomassaToRemove");

		if (state.GetOption<bool>("isGenClonePlace")) {
			_cloneDistanceGeneration += cloneDistanceGeneration;
		}
		if (state.GetOption<bool>("isGenBonusPlace")) {
			// Example: with interval 500 and threshold 500, the threshold becomes 1000 after the
			// bonus place, so the next bonus is due at distance 1000.
			_bonusDistanceGeneration += bonusDistanceGeneration;
		}

		if (state.GetOption<bool>("isGenRecordPlace")) {
			_isNeedRecordPlace	= false;
			Reference.level.AddRecordBonus();
		}
	}

	#endregion

	// Z Layer
	protected override Vector3 CalcDeep(Vector3 position, Vector3 center, int layer) {
		// z = -((x + y + center.x + center.y) * 0.01 + layer * 2). For example, x 100, y 50,
		// center 0 and layer 1 give -(1.5 + 2) = -3.5, so one layer step outweighs 200 units of x
		// + y.
		return position.SetZ(-((position.x + position.y + center.x + center.y)*SORT_XY_WEIGHT + layer*SORT_LAYER_SIZE));
	}

	protected override float GetDeep(GenerationStream.Chunk chunk) {
		if (chunks.Count > 0) {
			var chunkFirst	= chunks.First();
			// Puts the new chunk's deepMax 0.05 below the newest chunk's offset deepMin, so their
			// depth ranges do not overlap.
			return chunkFirst.container.localPosition.z + chunkFirst.deepMin - chunk.deepMax - 0.05f;
		}
		else {
			return -chunk.deepMax;
		}
	}

	// Бесконечно уменьщающееся значение не приводящее к полной -infinity
	protected override void ClampChunkDeep() {
		// Shifts every chunk by the oldest chunk's z, which leaves it at 0 and keeps the gaps
		// between chunks.
		var deepOffset = new Vector3(0, 0, chunks.Last.Value.container.localPosition.z);
		foreach (var chunk in chunks) {
			chunk.container.localPosition -= deepOffset;
		}
	}

	private int _GetRandomElement(System.Random random, GenerationObjectGroup[] objects) {
		// Roulette pick: chances 1 and 3 sum to 4, and a draw of 0.6 gives 2.4. The running total
		// 1 does not exceed it but 4 does, so the result is index 1. It returns -1 when no running
		// total passes the draw, for example when all chances are zero.
		float random_max		= (float)random.NextDouble() * objects.Sum(x => x.chance);
		float random_point	= 0f;
		for(int i = 0; i < objects.Length; i++) {
			random_point += objects[i].chance;
			if(random_point > random_max) {
				return i;
			}
		}
		return -1;
	}
}
