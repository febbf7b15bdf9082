// Stand-in for Unity's UnityEngine.Networking namespace: src only imports it (LocalizationSync) and sends
// no request, so it holds just the request type, which cannot reach a network here.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public string url { get; set; }
    }
}
