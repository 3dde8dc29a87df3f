using UnityEngine;

/// <summary>
/// Base of the rider's animation drivers (AdvancedMovement): finds the rider's Animator, on the
/// rider or on its model below it.
/// </summary>
public class Movement : AbstractBehaviour
{
    protected Animator m_Animator;

    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponentInChildren<Animator>();
    }

    public virtual void Update()
    {
    }
}
