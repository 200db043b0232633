// Stand-in for the post-processing stack (UnityEngine.PostProcessing): the renderer's effects, of
// which the game only turns the behaviour on and off.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour { }
}
