using UnityEngine;

namespace Daltavio.VRWeb.Core.Avatar
{
    public class AvatarController : MonoBehaviour
    {
    }
}
