/*
 * Streams floor chunks whose layouts are computed on a background thread. On START_GAME it seeds
 * the random. In network play the seed comes from the primary connection's cpuTime. It also builds
 * the first chunk layout on the main thread. Each Update turns a finished layout into a
 * chunk-creation stream and steps it once per frame. When the camera nears the newest chunk's
 * right edge, that stream is completed at once and the next layout job is queued. The worker and
 * the main thread trade jobs through two queues and an auto-reset event, and a null job ends the
 * worker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public class FloorNetStreamGeneration : FloorStreamGeneration {

	#region CONST

	private const float CREATE_ADD_BOUND = 200f;

	#endregion

	public NetworkManager net {
		get { return Reference.network; }
	}

	#region VARIABLE

	/// <summary>
	/// Set by START_GAME; until then Update only clears chunks and never creates one.
	/// </summary>
	private bool							_isGenerateAllow;

	private GenerationManagerStateMachine	_taskChunk;
	private GenerationStream.GenerationStreamStateMachine	_taskStream;

	/// <summary>
	/// Jobs go to the worker through the first queue and come back finished through the second;
	/// every Enqueue and Dequeue happens under a lock on that queue.
	/// </summary>
	private volatile Queue<GenerationManagerStateMachine>	_inQueue;
	private volatile Queue<GenerationManagerStateMachine>	_outQueue;
	private Thread			_generationThread;
	private EventWaitHandle	_generationThreadWaitHandle;

	#endregion

	protected override void Init () {
		base.Init();

		_inQueue   = new Queue<GenerationManagerStateMachine>();
		_outQueue  = new Queue<GenerationManagerStateMachine>();
		_generationThreadWaitHandle	= new EventWaitHandle(false, EventResetMode.AutoReset);
		_generationThread  = new Thread(__GenerationThread);
		_generationThread.IsBackground	= true;
		_generationThread.Priority	= System.Threading.ThreadPriority.Normal;
		_generationThread.Start(new object[] { _inQueue, _outQueue, _generationThreadWaitHandle });

		Reference.mess.Listen(GameEvent.START_GAME, _StartGame_Event);
	}

	/// <summary>
	/// Takes one job under the in-queue lock, rechecking Count there, runs it with
	/// CompleteWithoutFinish and pushes it to the out queue. It waits on the handle only when the
	/// in queue is empty, and a null job ends the loop.
	/// </summary>
	private static void __GenerationThread(object arg) {
		Debug.Log("<color=green>[GEN THREAD]: Start</color>");

		var args   	= arg as object[];
		var inQueue	= args[0] as Queue<GenerationManagerStateMachine>;
		var outQueue= args[1] as Queue<GenerationManagerStateMachine>;
		var handle	= args[2] as EventWaitHandle;

		while(true) {
			if (inQueue.Count > 0) {
				GenerationManagerStateMachine task = null;

				lock (inQueue) {
					if (inQueue.Count > 0) {
						task = inQueue.Dequeue();
						if (task == null) {
							Debug.Log("<color=green>[GEN THREAD]: Safe exit</color>");
							break;
						}
					}
				}
				if (task != null) {
					// START JOB
					task.CompleteWithoutFinish();

					lock (outQueue) {
						outQueue.Enqueue(task);
					}
					// END JOB
				}
			}
			else {
				handle.WaitOne();
			}
		}
	}

	/// <summary>
	/// Once the worker has exited, jobs are dropped and the handle is not set.
	/// </summary>
	private void __AddThreadTask(GenerationManagerStateMachine task) {
		if (_generationThread.IsAlive) {
			lock (_inQueue) {
				_inQueue.Enqueue(task);
			}
			_generationThreadWaitHandle.Set();
		}
	}

	private void _StartGame_Event (MessageEvent e) {
		_isGenerateAllow = true;

		if (_isGenerateAllow) {
			if (net.isSelectNetwork && net.isActivatedNetwork) {
				// In network games of the old real-time network every peer seeds from the PRIMARY
				// connection's cpuTime, so all of them build the same chunk sequence.
				randomSeed	= (int)net.connects.First(p => p.role == ConnectDetail.GameRole.PRIMARY).cpuTime;
				_random		= new System.Random (randomSeed);
			}
			else {
				randomSeed	= UnityEngine.Random. Range (int.MinValue, int.MaxValue);
				_random		= new System.Random (randomSeed);
			}

			// Computed on the main thread so the first Update can create a chunk without waiting
			// on the worker.
			_taskChunk	= _manager.GetStateGenerateChunk(this, GetOption());
			_taskChunk.CompleteWithoutFinish ();	// For Safe

			Update ();
		}
	}

	protected override void Update () {
		if (_isGenerateAllow) {
			_TickSyncCreate();
		}
		_TickSyncClear();

	}

	protected void _TickSyncClear() {
		if (chunks.Count > 1) {
			var rectCamera = cameraFollow.rectWorldOffset;
			
			// If last chunk is out of the camera region, remove it (one chunk per frame)
			if (chunks.Last.Value.globalRenderBounds.max.x < rectCamera.x && !chunks.Last.Value.TickDespawn()) {
				// Last is the oldest, leftmost chunk; ClampChunkDeep then rebases the depths so
				// the new oldest chunk sits at z 0.
				chunks.RemoveLast();
				ClampChunkDeep();
			}
		}
	}

	private void _TickSyncCreate() {
		// Pick prepared chunk from the generation thread
		if (_taskStream == null && _outQueue.Count > 0) {
			lock (_outQueue) {
				if (_outQueue.Count > 0) {
					_taskChunk = _outQueue.Dequeue();
				}
			}
		}
		// Pick next chunk generate
		if (_taskChunk != null) {
			// The worker ran only CompleteWithoutFinish; the finishing step runs here on the main
			// thread.
			_taskChunk.CompleteFinish();
			_taskStream	= GetStateCreateChunk(_taskChunk.GetResult());
			_taskChunk	= null;
		}

		// WORK IN TIME: asynchron
		if (_taskStream != null) {
			_taskStream.TickWithoutFinished();
		}


		// CHECK FROM NEED NEXT CHUNK
		if (isNeedGenNextChunk) {
			// If Stream job empty -> find it, else -> will be next if stream job complete
			if (_taskStream == null) {
				// With no stream to complete, this stalls the frame, polling every 300 ms, until
				// the worker delivers a layout.
				while(true) {
					lock (_outQueue) {
						if (_outQueue.Count > 0) {
							_taskChunk = _outQueue.Dequeue();
							break;
						}
					}
					Thread.Sleep(300);
				}

				_taskChunk.CompleteFinish();
				_taskStream	= GetStateCreateChunk(_taskChunk.GetResult());
				_taskChunk	= null;
			}

			// WORK Not in time. All WORK complete!
			_taskStream.Complete();
			_taskStream = null;
			// The next layout job is queued only after a chunk is completed, with its options
			// built now on the main thread.
			__AddThreadTask(_manager.GetStateGenerateChunk(this, GetOption()));
		}
	}

	/// <summary>
	/// True when no chunk exists or the newest chunk ends short of the camera's right edge plus
	/// 200. Example: camera x 1000 and width 800 give 2000, so a chunk ending at 1950 asks for
	/// another.
	/// </summary>
	private bool isNeedGenNextChunk {
		get { 
			var rectCamera = cameraFollow.rectWorldOffset;
			return chunks.Count == 0 || chunks.First.Value.globalBounds.max.x < rectCamera.x + rectCamera.width + CREATE_ADD_BOUND;
		}
	}

	private void _CreateChunk() {
		_taskChunk.CompleteFinish();
		var chunk	= _taskChunk.GetResult();

		if (_taskStream == null) {
			_taskStream	= GetStateCreateChunk(chunk);
		}
		_taskStream.Complete();

		// For Next Chunk
		_taskChunk	= _manager.GetStateGenerateChunk(this, GetOption());

		// Cleanup
		_taskStream	= null;
	}

	private void OnDestroy() {
		// Safe exit
		if (_generationThread != null) {
			// Queues the null job that makes the worker leave its loop.
			__AddThreadTask(null);
		}
	}
}
