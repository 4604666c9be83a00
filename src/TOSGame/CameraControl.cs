/*
 * A camera that follows a NavMeshAgent through states on a StateManager added at Start. The camera
 * keeps a fixed offset, transVec, from a lead point ahead of the agent. InRadius tracks the agent
 * directly; after steerTargetTime it moves to AccToRadius if the destination lies beyond radius.
 * AccToRadius grows the lead along the agent's facing. OnRadius slides the lead toward the
 * destination. Both of these hand over to ReachDes once the lead point is within radius of the
 * destination.
 */
using UnityEngine;
using UnityEngine.AI;
using TOSSystem;

namespace TOSGame
{
    public class CameraControl : MonoSingleton<CameraControl>
    {
        private StateManager stateManager;

        /// <summary>
        /// Camera position minus agent position, captured at Start.
        /// </summary>
        [HideInInspector]
        public Vector3 transVec;
        /// <summary>
        /// The agent's starting height, subtracted before distances to the destination are
        /// measured.
        /// </summary>
        [HideInInspector]
        public float yOffset;

        public NavMeshAgent target;

        /// <summary>
        /// The maximum lead distance, and also the destination distance that triggers handover.
        /// </summary>
        public float radius;

        /// <summary>
        /// How long AccToRadius takes to grow the lead from 0 to radius. It also sets OnRadius's
        /// speed.
        /// </summary>
        public float outRadiusAccTime;
        public float steerTargetTime;

        // Start is called before the first frame update
        void Start()
        {
            stateManager = gameObject.AddComponent<StateManager>();

            stateManager.AddState(new CameraControlInRadius(steerTargetTime));
            stateManager.AddState(new CameraControlOnRadius());
            stateManager.AddState(new CameraControlAccToRadius(outRadiusAccTime));
            stateManager.AddState(new CameraControlReachDes());
            stateManager.AddState(new CameraControlIdle());

            if (target)
            {
                // Without a target, both offsets stay zero.
                transVec = transform.position - target.transform.position;
                yOffset = target.transform.position.y;
            }

            stateManager.GoToState<CameraControlInRadius>();
        }

        public void FollowAgentTo(Vector3 destination)
        {
            // Outside InRadius, the detour through Idle makes OnRadius start a fresh slide from
            // the camera's current lead.
            if(!stateManager.IsInState<CameraControlInRadius>())
            {
                stateManager.GoToState<CameraControlIdle>();
                stateManager.GoToState<CameraControlOnRadius>();
            }
            else
            {
                stateManager.GoToState<CameraControlInRadius>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            Debug.DrawRay(target.destination, Vector3.up * 100);
        }
    }


    /// <summary>
    /// Context for AccToRadius: a factor applied to its counter length.
    /// </summary>
    public class CameraAccInfo
    {
        public float duration;
        public CameraAccInfo(float d)
        {
            duration = d;
        }
    }

    public class CameraControlAccToRadius : State<CameraControlAccToRadius>
    {
        private Counter stateDuration;
        private CameraControl controller;

        private Vector3 forward;

        public CameraControlAccToRadius(float time)
        {
            stateDuration = new Counter(time);
        }

        public override void OnEnter(BaseState prev)
        {
            controller = manager.GetComponent<CameraControl>();

            CameraAccInfo info = context as CameraAccInfo;

            forward = controller.target.transform.forward;
            // With a CameraAccInfo, the duration becomes length times the factor; without one, the
            // counter is reset.
            if(info != null)
            {
                stateDuration.duration = stateDuration.length * info.duration;
            }
            else
            {
                stateDuration.Reset();
            }
        }

        public override void OnUpdate()
        {   
            stateDuration.Tick(Time.deltaTime);

            // Clamped so the lead never exceeds radius. For example, radius 4 at half time gives a
            // lead of 2.
            float percent = stateDuration.Percent();
            percent = Mathf.Min(1.0f, percent);

            float radius = controller.radius * percent;

            // Lerping by deltaTime eases the lead direction toward the agent's current facing each
            // frame.
            forward = Vector3.Lerp(forward, controller.target.transform.forward, Time.deltaTime);
            Vector3 relativeVec = controller.target.transform.position + forward * radius;

            manager.transform.position = relativeVec + controller.transVec; 

            relativeVec.y -= controller.yOffset;

            if (Vector3.Distance(relativeVec, controller.target.destination) <= controller.radius)
            {
                manager.GoToState<CameraControlReachDes>();
            }
        }  

        public override void OnExit(BaseState next)
        {
        }
    }

    public class CameraControlIdle : State<CameraControlIdle>
    {
        public override void OnEnter(BaseState prev)
        {

        }

        public override void OnUpdate()
        {

        }

        public override void OnExit(BaseState next)
        {

        }
    }

    public class CameraControlInRadius : State<CameraControlInRadius>
    {
        private Counter stateDuration;
        private CameraControl controller;

        public CameraControlInRadius(float time)
        {
            stateDuration = new Counter(time);
        }

        public override void OnReEnter()
        {
            if(stateDuration != null)
            {
                stateDuration.Reset();
            }
        }

        public override void OnEnter(BaseState prev)
        {
            controller = manager.GetComponent<CameraControl>();
            stateDuration.Reset();
        }

        public override void OnUpdate()
        {
            if (controller.target)
            {
                stateDuration.Tick(Time.deltaTime);

                manager.transform.position = controller.target.transform.position + controller.transVec;

                // The destination is checked only after the wait has expired, and then on every
                // frame.
                if(stateDuration.IsExpired())
                {
                    Vector3 targetPosition = controller.target.transform.position;
                    targetPosition.y -= controller.yOffset;

                    if(Vector3.Distance(targetPosition, controller.target.destination) > controller.radius)
                    {
                        manager.GoToState<CameraControlAccToRadius>();
                    }
                }
            }
        }  

        public override void OnExit(BaseState next)
        {

        }
    }

    public class CameraControlOnRadius : State<CameraControlOnRadius>
    {
        private CameraControl controller;

        private Vector3 relativeVec;

        private Vector3 originalVec;

        private Counter stateDuration;

        public override void OnEnter(BaseState prev)
        {
            controller = manager.GetComponent<CameraControl>();

            // When the destination is already within radius, the slide ends at the agent itself.
            if (Vector3.Distance(controller.target.destination, (controller.target.transform.position - new Vector3(0, controller.yOffset, 0))) < controller.radius)
            {
                relativeVec = Vector3.zero;
            }
            else
            {
                relativeVec = (controller.target.destination - (controller.target.transform.position - new Vector3(0, controller.yOffset, 0))).normalized * controller.radius;
            }

            // The camera's current lead: its position minus transVec minus the agent position.
            originalVec = manager.transform.position - controller.transVec; 
            originalVec = originalVec - controller.target.transform.position;

            // Constant speed. For example, radius 4 and time 2 give speed 2, so a slide of length
            // 6 takes 3 seconds.
            float speed = controller.radius / controller.outRadiusAccTime;
            stateDuration = new Counter((originalVec - relativeVec).magnitude / speed);
        }

        public override void OnUpdate()
        {
            stateDuration.Tick(Time.deltaTime);

            Vector3 test = Vector3.Lerp(originalVec, relativeVec, stateDuration.Percent());
            manager.transform.position = controller.target.transform.position + controller.transVec + test;
            
            Debug.DrawRay(controller.target.transform.position + test, Vector3.up * 100, Color.red);

            if (Vector3.Distance(manager.transform.position - new Vector3(0, controller.yOffset, 0) - controller.transVec, controller.target.destination) <= controller.radius)
            {
                manager.GoToState<CameraControlReachDes>();
            }

            if (stateDuration.IsExpired())
            {
                // A nonzero target continues in AccToRadius with factor 1; a zero target returns
                // to InRadius.
                if(relativeVec.magnitude > 0.0f)
                {
                    manager.GoToState<CameraControlAccToRadius>(new CameraAccInfo(1f));
                }
                else
                {
                    manager.GoToState<CameraControlInRadius>();
                }
            }
        }

        public override void OnExit(BaseState next)
        {
        }
    }
}
