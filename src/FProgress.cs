using UnityEngine;

namespace DALLERO.Traffic
{
	/// <summary>
	/// Progress of a long graph job (bake, save, load): the graph enables it, moves progress from
	/// 0 to 1 as it works and disables it at the end.
	/// </summary>
	public class FProgress
	{
		private bool m_enable = false;
		private float m_progress = 0f;

		/// <summary>
		/// Gets or sets a value indicating whether the job is running.
		/// </summary>
		public bool enable { get { return m_enable; } set { m_enable = value; } }

		/// <summary>
		/// Gets or sets the share of the job done, from 0 to 1.
		/// </summary>
		public float progress { get { return m_progress; } set { m_progress = value; } }
	}

}
