using UnityEngine;

/// <summary>
/// BaseClass of Add Mode.
/// </summary>
public class AddModeManager : MonoBehaviour {

	private SceneBase m_sceneBase;
    /// <summary>
    /// The scene that called Init, or null before Init is called.
    /// </summary>
    public SceneBase SceneBaseManager
    {
        get
        {
            return this.m_sceneBase;
        }
    }

    protected bool m_pause;
    /// <summary>
    /// The value is only set by subclasses; it is false by default.
    /// </summary>
    public bool ManagerPause
    {
        get
        {
            return this.m_pause;
        }
    }

    /// <summary>
    /// Init
    /// </summary>
	/// <param name="_scene">SceneBase</param>
	public virtual void Init( SceneBase _scene ) {
		// Subclasses that override Init should call this base version so that SceneBaseManager is
		// set.
		m_sceneBase = _scene;
	}
}
