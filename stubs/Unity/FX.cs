// Stand-in for the FX package's components, which can't be had here: only the delays that the game's
// scripts set.
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
	public float m_fDelayTime;
}

public class NcParticleSystem : MonoBehaviour
{
	public float m_fStartDelayTime;
}
