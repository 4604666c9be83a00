// Stand-in for the project's Post-processing Stack v1 (UnityEngine.PostProcessing): the camera's profile, switched to a sample
// profile by StartPostProcess and back by EndPostProcess (recorded state, no image effect).
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object
    {
        public PostProcessingProfile() { }
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
        private PostProcessingProfile m_OriginalProfile;
        private bool m_InPostProcess;

        public void StartPostProcess(PostProcessingProfile sampleProfile)
        {
            if (!m_InPostProcess)
                m_OriginalProfile = profile;
            profile = sampleProfile;
            m_InPostProcess = true;
        }

        public void EndPostProcess()
        {
            if (!m_InPostProcess)
                return;
            profile = m_OriginalProfile;
            m_OriginalProfile = null;
            m_InPostProcess = false;
        }
    }
}
