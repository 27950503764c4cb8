// Stands in for Kino.Bokeh, the depth-of-field camera effect (KinoBokeh), which can't be had: a
// plain component that can be found on a camera and switched on and off; it draws nothing.
using UnityEngine;

namespace Kino
{
	public class Bokeh : MonoBehaviour
	{
	}
}
