using UnityEngine;

// Set the render queue of the material of the gameobject to the number specified.
public class SetMaterialRenderQueue : MonoBehaviour
{
	public int renderQueue;
	public Material material_Override = null;

	/// <summary>
	/// Mirrors the last value applied, so the editor watcher can spot an inspector edit and reapply
	/// it.
	/// </summary>
	private int oldRenderQueue; //in case it changed outside of this function

	void Start()
	{
		SetRenderQueue(renderQueue);
	}

	void OnEnable()
	{
		// Polling runs only in the editor, starting after 1 second and repeating every 0.5
		// seconds; builds apply the value once in Start.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			InvokeRepeating("WatchForRenderQueueChanges",1, 0.5f);
		}
	}

	void OnDisable()
	{
		CancelInvoke();
	}

	void WatchForRenderQueueChanges()
	{
		if (oldRenderQueue != renderQueue)
			SetRenderQueue(renderQueue);
	}


	public void SetRenderQueue(int val)
	{
		renderQueue = val;
		oldRenderQueue = renderQueue;

		// The override takes priority; otherwise the renderer's own material instance is changed,
		// not the shared asset.
		if (material_Override != null)
			material_Override.renderQueue = renderQueue;
		else if (renderer)
			renderer.material.renderQueue = renderQueue;
	}


	public int GetRenderQueue()
	{
		return renderQueue;
	}

}
