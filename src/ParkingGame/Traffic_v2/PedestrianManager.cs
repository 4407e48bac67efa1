/*
 * Keeps a pool of pedestrian objects and moves them between an inactive list and ActivePedestrians
 * as the player's vehicle moves through a level. When a vehicle is loaded it gathers pavement
 * points from the scene's route container and fills the area around the vehicle at once. It then
 * runs two endless coroutines: one spawns pedestrians in a ring at the edge of that area, and one
 * returns far, crashed or unseen pedestrians to the pool. Both coroutines pause while the recorder
 * is rewinding, and both are stopped when the game finishes or the next vehicle loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Traffic_v2.Pool;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
    public class PedestrianManager : MonoBehaviour
    {
        #region Singelton

        private static PedestrianManager _instance;

        public static PedestrianManager Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so the
                // scene is searched again after this one is destroyed.
                if (_instance == null)
                {
                    // ReSharper disable once Unity.NoNullPropagation
                    _instance = FindObjectOfType<PedestrianManager>();
                }

                return _instance;
            }
        }

        #endregion

        [HideInInspector]
        public TrafficRouteContainer trafficRoute;

        [HideInInspector]
        public List<PedestrianPoolData> pedestrianData = new List<PedestrianPoolData>();

        /// <summary>
        /// Distances here are compared as squared lengths, so each value is squared before the
        /// check; with these defaults the immediate fill reaches 150 units from the vehicle.
        /// </summary>
        public float spawnFromDinstance = 100;
        public float spawnRange = 50;
        public float spawnDistanceToOthePedestrians = 5;
        public float despawnDistance = 200;
        public int checkPointsPerFrame = 5;
        public int maxPedestriansOnGroup = 3;
        
        /// <summary>
        /// Pooled pedestrians that are inactive and free to spawn; SpawnPedestrian always takes
        /// index 0 first.
        /// </summary>
        private List<PedestrianBehaviour> _pedestrianInstances = new List<PedestrianBehaviour>();


        #region Properties
        public List<TrafficLineGroup> TrafficGroups { get; private set; }

        public List<PedestrianBehaviour> ActivePedestrians { get; private set; }

        public List<TrafficPointData> SpawnPoints { get; private set; }

        #endregion
        #region Init

                void Awake()
                {
                    ActivePedestrians = new List<PedestrianBehaviour>();
                    SpawnPoints = new List<TrafficPointData>();
                    TrafficGroups = new List<TrafficLineGroup>();

                    CreatePool();
                    // The handlers are registered on every Awake and removed again in OnDestroy.
                    GameManager.Instance.VehicleLoaded += HandleLevelLoaded;
                    GameManager.Instance.GameFinished += HandleGameFinished;
                }

                void HandleLevelLoaded()
                {
                    // Stopping the old coroutines and returning every active pedestrian first
                    // means two sets of spawn loops never run at once.
                    HandleGameFinished();
                    // Spawn points are collected again only while a level is loading; any other
                    // vehicle load reuses the list gathered last time.
                    if (GameManager.Instance.GameState == GameState.LoadingLevel)
                    {
                        SpawnPoints.Clear();
                        SpawnPoints = CollectSpawnPoints();
                    }

                    if (SpawnPoints.Count > 0)
                        SpawnPedestrians(SpawnPoints);
                }

                void OnDestroy()
                {
                    if(GameManager.Instance != null){
                        GameManager.Instance.VehicleLoaded -= HandleLevelLoaded;
                        GameManager.Instance.GameFinished -= HandleGameFinished;
                    }

                    StopAllCoroutines();
                }

                void HandleGameFinished()
                {
                    StopAllCoroutines();
                    if (ActivePedestrians.Count > 0)
                        DisableAllPedestrians();
                }

                List<TrafficPointData> CollectSpawnPoints()
                {
                    List<TrafficPointData> points = new List<TrafficPointData>();
                    trafficRoute = FindObjectOfType<TrafficRouteContainer>();
                    if (trafficRoute != null)
                    {
                        trafficRoute.CacheRoutes(TrafficGroups);
                        for (int i = 0; i < TrafficGroups.Count; i++)
                        {
                            // Only pavement groups that are neither CachedForOptional nor Disabled
                            // give spawn points.
                            if (TrafficGroups[i].pointType != PointType.Pavement || TrafficGroups[i].CachedForOptional|| TrafficGroups[i].Disabled)
                                continue;

                            // The first and last point of each group are skipped; a group of 5
                            // points adds indices 1 to 3, and a group of fewer than 3 adds
                            // nothing.
                            for (int p = 1; p < TrafficGroups[i].points.Count - 1; p++)
                            {
                                points.Add(TrafficGroups[i].points[p]);
                            }
                        }
                    }
                    return points;
                }

        void CreatePool()
        {
            // A pool entry whose class equals the device class wins at once. Otherwise the highest
            // class not above the device class is used, and the later entry wins a tie. If no
            // entry qualifies, defaultPedestrianPool is kept. For example, entries for classes 0
            // and 2 on a class-1 device give the class-0 size.
            for (int i = 0; i < pedestrianData.Count; i++)
            {
                int poolSize = pedestrianData[i].defaultPedestrianPool;
                if (pedestrianData[i].pedestrianPool != null)
                {
                    int userDevicePerformance = (int)ParkingGame.Performance.DevicePerformance.Instance.PerformanceClass;
                    int availableBestClass = -1;
                    for (int j = 0; j < pedestrianData[i].pedestrianPool.Count; j++)
                    {
                        int pedestrianPerformance = (int)pedestrianData[i].pedestrianPool[j].devicePerformance;
                        if (pedestrianPerformance == userDevicePerformance)
                        {
                            poolSize = pedestrianData[i].pedestrianPool[j].pedestrianPoolSize;
                            break;
                        }
                        else if (pedestrianPerformance <= userDevicePerformance && pedestrianPerformance >= availableBestClass)
                        {
                            availableBestClass = pedestrianPerformance;
                            poolSize = pedestrianData[i].pedestrianPool[j].pedestrianPoolSize;
                        }
                    }
                }
                for (int j = 0; j < poolSize; j++)
                {
                    // The suffix joins both indices as text, so i = 0 and j = 3 give " 03".
                    CreatePedestrianInstnace(pedestrianData[i], " " + i + j);
                }
            }
        }

        void CreatePedestrianInstnace(PedestrianPoolData poolData, string prefix)
        {
            GameObject tempGo = Instantiate(poolData.pedestrianPrefab);
            tempGo.transform.parent = transform;
            // The behaviour may sit on a child of the prefab root. Only that child object is
            // deactivated and renamed, while the root stays parented under this manager.
            PedestrianBehaviour tempPB = tempGo.GetComponentInChildren<PedestrianBehaviour>();
            _pedestrianInstances.Add(tempPB);
            tempPB.gameObject.SetActive(false);
            tempPB.gameObject.name += prefix;
        }

        #endregion

        /// <summary>
        /// Without an explicit pedestrian this pops the first pooled one and returns null when the
        /// pool is empty. A given pedestrian is removed from the pool if it is there. It is added
        /// to the active list before Init runs.
        /// </summary>
        PedestrianBehaviour SpawnPedestrian(TrafficPointData point, PedestrianBehaviour pedestrian = null)
        {
            if (_pedestrianInstances.Count == 0 && pedestrian == null)
                return null; // out of pedestrians


            PedestrianBehaviour pc = pedestrian;
            if (pc == null)
                pc = _pedestrianInstances[0];

            _pedestrianInstances.Remove(pc);

            ActivePedestrians.Add(pc);

            pc.Init(point);

            return pc;
        }

        public void DisablePedestrian(PedestrianBehaviour pedestrian, bool withRemoveFromActive)
        {
            // withRemoveFromActive is false when the caller is walking ActivePedestrians and
            // clears it afterwards, so removing here would shift the indices it is iterating over.
            pedestrian.DisablePedestrian();
            _pedestrianInstances.Add(pedestrian);
            if (withRemoveFromActive)
                ActivePedestrians.Remove(pedestrian);
            pedestrian.gameObject.SetActive(false);
        }

        void DisableAllPedestrians()
        {
            // The list is cleared only after the loop, so every index stays valid while each
            // pedestrian goes back to the pool.
            for (int i = 0; i < ActivePedestrians.Count; i++){
                DisablePedestrian(ActivePedestrians[i], false);
            }
            ActivePedestrians.Clear();
        }

        #region Update

        public void SpawnPedestrians(List<TrafficPointData> points)
        {
            // The search includes inactive objects, so the recorders on pooled pedestrians are
            // reset as well, since they are children of this manager.
            GameStateRecording.PedestrianStateRecorder[] pedestrians = GetComponentsInChildren<GameStateRecording.PedestrianStateRecorder>(true);
            for (int i = 0; i < pedestrians.Length; i++)
            {
                pedestrians[i].RestartClear();
                pedestrians[i].InitVariables();
            }
            // The immediate fill runs before the coroutines start, so the first frame already has
            // pedestrians near the vehicle.
            SpawnPedestriansInRange(points);
            StartCoroutine(SpawnPedestriansProcess(points));
            StartCoroutine(DespawnPedestriansProcess());
        }

        void SpawnPedestriansInRange(List<TrafficPointData> points)
        {
            // This keeps only points within spawnFromDinstance + spawnRange of the vehicle, which
            // is 150 units with the defaults (22500 squared). The list is then shuffled so spawns
            // do not follow route order.
            List<TrafficPointData> spawns = points.Where(x => ((x.cachedGlobalPosition - GameManager.Instance.Vehicle.transform.position).sqrMagnitude < Mathf.Pow(spawnFromDinstance + spawnRange, 2))).ToList();
            spawns = TrafficUtils.ShuffleList(spawns);
            for (int i = 0; i < spawns.Count; i++)
            {
                // A group that already holds maxPedestriansOnGroup objects gets no more from this
                // pass.
                if (TrafficGroups[spawns[i].groupId].ObjectsOnGroup >= maxPedestriansOnGroup)
                    continue;

                bool canSpawn = true;
				// check trailters
				for (int c = 0; GameManager.Instance.Trailers != null && c < GameManager.Instance.Trailers.Length && canSpawn; c++)
				{
					float dist = (spawns[i].cachedGlobalPosition - GameManager.Instance.Trailers[c].transform.position).sqrMagnitude;
					// A point that falls in the ring of any trailer, between spawnFromDinstance
					// and the outer range, is skipped here.
					if (dist >= spawnFromDinstance * spawnFromDinstance && dist <= Mathf.Pow(spawnFromDinstance + spawnRange, 2))
					{
						canSpawn = false;
						break;
					}
				}

                for(int j = 0; j < ActivePedestrians.Count && canSpawn; j++)
                    if ((spawns[i].cachedGlobalPosition - ActivePedestrians[j].PedestrianPosition).sqrMagnitude < spawnDistanceToOthePedestrians * spawnDistanceToOthePedestrians)
                    {
                        canSpawn = false;
                        break;
                    }

                if (!canSpawn)
                    continue;
                
                PedestrianBehaviour tempPb = SpawnPedestrian(spawns[i]);
                // A null result means the pool is empty, so the remaining points are not checked.
                if (tempPb == null)
                    break;
            }
        }

        IEnumerator SpawnPedestriansProcess(List<TrafficPointData> points)
        {
            if (points.Count == 0)
                yield break;

            // The first yield lets the immediate fill from SpawnPedestriansInRange settle before
            // the loop starts.
            List<TrafficPointData> spawns = TrafficUtils.ShuffleList(points);
            
            yield return null;

            int i = 0;
            while (true)
            {
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.Vehicle == null)
                {
                    yield return null;
                    continue;
                }

                float distance = (spawns[i].cachedGlobalPosition - GameManager.Instance.Vehicle.transform.position).sqrMagnitude;
                // Only points in the ring from 100 to 150 units (10000 to 22500 squared, with the
                // defaults) are considered, so new pedestrians appear near the edge of the filled
                // area rather than beside the vehicle.
                if (distance >= spawnFromDinstance * spawnFromDinstance && distance <= Mathf.Pow(spawnFromDinstance + spawnRange, 2))
                {
                    bool spawn = TrafficGroups[spawns[i].groupId].ObjectsOnGroup < maxPedestriansOnGroup;

					for (int c = 0; GameManager.Instance.Trailers != null && c < GameManager.Instance.Trailers.Length && spawn; c++)
					{
						distance = (spawns[i].cachedGlobalPosition - GameManager.Instance.Trailers[c].transform.position).sqrMagnitude;
						// A point nearer than spawnFromDinstance to any trailer is rejected, so
						// pedestrians do not appear in sight of a trailer either.
						if (distance < spawnFromDinstance * spawnFromDinstance)
						{
							spawn = false;
							break;
						}
					}

					for (int j = 0; j < ActivePedestrians.Count && spawn; j++)
						if ((spawns[i].cachedGlobalPosition - ActivePedestrians[j].PedestrianPosition).sqrMagnitude < spawnDistanceToOthePedestrians * spawnDistanceToOthePedestrians)
						{
							spawn = false;
							break;
						}

					if (spawn)
                {
                    PedestrianBehaviour pc = SpawnPedestrian(spawns[i]);
                    // An empty pool makes the loop wait half a second before it checks more
                    // points. A successful spawn waits one frame.
                    if (pc == null)
                        yield return new WaitForSeconds(0.5f); // out of pedestians wait some time
                    else yield return null;
                }
                }
                i++;
                // The list wraps when i reaches Count - 1, so with 10 points indices 0 to 8 are
                // checked before the list is reshuffled.
                if (i >= spawns.Count - 1) // restart list
                {
                    i = 0;
                    yield return null;
                    spawns = TrafficUtils.ShuffleList(spawns);
                    yield return null;
                }
                else if (i % checkPointsPerFrame == 0) // wait one frame after check for few points
                    yield return null;
            }
        }

        IEnumerator DespawnPedestriansProcess()
        {
            yield return null;
            while (true)
            {
                if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.Vehicle == null)
                {
                    yield return null;
                    continue;
                }

                // The loop goes backward, and the i < Count check guards against the list
                // shrinking during the frames this loop yields, for example when DisablePedestrian
                // or UpdatePedestrianStatus is called elsewhere.
                for (int i = ActivePedestrians.Count - 1; i >= 0 && i < ActivePedestrians.Count; i--)
                {
                    if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || ActivePedestrians[i] == null)
                        break;
                    // With the default despawnDistance of 200 a pedestrian qualifies beyond 40000
                    // squared units, or at any distance once Crashed.
                    if ((GameManager.Instance.Vehicle != null && (ActivePedestrians[i].PedestrianPosition - GameManager.Instance.Vehicle.transform.position).sqrMagnitude >= despawnDistance * despawnDistance) || ActivePedestrians[i].Crashed)
                        // Only a pedestrian out of sight for over 3 s goes back; InvisibleStartTime is its last visible frame.
                        if (!ActivePedestrians[i].Visible && GameManager.Instance.ElapsedTime - ActivePedestrians[i].InvisibleStartTime > 3.0f)
                        {
                            // this line releases our iterator
                            DisablePedestrian(ActivePedestrians[i], true);
                            // At most one pedestrian is returned per pass, and the sweep restarts
                            // from the end of the list after the next frame.
                            break;
                        }

                    if (i % checkPointsPerFrame == 0)
                        yield return null;
                }
                yield return null;
            }
        }
        #endregion


        /// <summary>
        /// Moves a pedestrian between the pooled and active lists. Each list gains the pedestrian
        /// only if it is not already there, so repeated calls with the same flag leave one entry.
        /// </summary>
        public void UpdatePedestrianStatus(PedestrianBehaviour pedestrian, bool active)
        {
            if (active)
            {
                if (!ActivePedestrians.Contains(pedestrian))
                    ActivePedestrians.Add(pedestrian);
                _pedestrianInstances.Remove(pedestrian);
            }
            else
            {
                if (!_pedestrianInstances.Contains(pedestrian))
                    _pedestrianInstances.Add(pedestrian);
                ActivePedestrians.Remove(pedestrian);
            }
        }
    }
}
