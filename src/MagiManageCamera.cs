/*
 * Keeps a single lazily created instance that remembers the Camera component of the object last
 * passed to SetMainCamera and returns it on request.
 */
using UnityEngine;

public class MagiManageCamera 
{
	#region API
	private MagiManageCamera() { }
	private static MagiManageCamera m_Single = null;
	public static MagiManageCamera Single
	{
		get
		{
			if(m_Single == null)
				m_Single = new MagiManageCamera();

			return m_Single;
		}
	}

	public void SetMainCamera(GameObject a_newMainCamera)
	{
		m_mainCamera = a_newMainCamera.GetComponent<Camera>();
	}

	public Camera GetMainCamera()
	{
		return m_mainCamera;
	}
	#endregion

	#region PRIVATE 
	private Camera m_mainCamera;
	#endregion
}
