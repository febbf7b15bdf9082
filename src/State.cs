/*
 * Abstract base for NPC states: five lifecycle hooks, each given the controller, plus an
 * overridable type reported for saving.
 */
using System;

public abstract class State
{
    public abstract void StateStart(BaseNpcController controller);
    public abstract void StateTransition(BaseNpcController controller);
    public abstract void StateEnd(BaseNpcController controller);
    public abstract void StateUpdate(BaseNpcController controller);
    public abstract void StateLateUpdate(BaseNpcController controller);

    public virtual Type TypeForSave()
    {
        return GetType();
    }
}
