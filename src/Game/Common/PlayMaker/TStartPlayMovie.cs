/*
 * PlayMaker action that gives a VideoClip and an optional PlayableDirector to the
 * SceneMovieController on movieController. When waitForEnd is true, the state stays active and
 * OnUpdate polls the controller's playingMovie flag until it clears. Otherwise the action finishes
 * in OnEnter.
 */
using Assets.Scripts.Game.Common.GameLogic;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;

namespace Assets.Scripts.Game.Common.PlayMaker
{
    [ActionCategory("TOS")]
	public class TStartPlayMovie : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(SceneMovieController))]
        public FsmGameObject movieController;
        [RequiredField]
        [ObjectType(typeof(VideoClip))]
        public FsmObject videoClip;

        [ObjectType(typeof(PlayableDirector))]
        public FsmObject timelineObj;

        public FsmBool waitForEnd;
        /// <summary>
        /// Set in OnEnter and read by OnUpdate, which runs only when OnEnter returned without
        /// finishing, after this was assigned.
        /// </summary>
        SceneMovieController movieCtrl;

        public override void Reset()
        {
            movieController = null;
            videoClip = null;
            timelineObj = null;
            waitForEnd = true;
        }

        public override void OnEnter()
        {
            if (movieController != null)
            {
                movieCtrl = movieController.Value.GetComponent<SceneMovieController>();
            
                if (videoClip != null)
                {
                    PlayableDirector director = null;

                    if (timelineObj != null)
                    {
                        // The "as" cast gives null when the object is not a PlayableDirector, and
                        // the video is then started without a director.
                        director = timelineObj.Value as PlayableDirector;
                    }

                    movieCtrl.StartPlayVideo(videoClip.Value as VideoClip, director);

                    // Returning without Finish keeps the state running, so OnUpdate can wait for
                    // playback to end.
                    if (waitForEnd.Value)
                    {
                        return;
                    }
                }
            }
            Finish();
        }

        public override void OnUpdate()
        {
            // playingMovie is read every frame, so the action finishes on the first frame the
            // controller reports that the video has stopped.
            if (waitForEnd.Value && !movieCtrl.playingMovie)
            {
                Finish();
            }
        }
    }
}
