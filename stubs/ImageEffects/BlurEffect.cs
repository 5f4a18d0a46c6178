// Stand-in for the Unity Standard Assets image effect BlurEffect: holds its settings; nothing is drawn.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	public Shader blurShader;

	public int iterations;
}
