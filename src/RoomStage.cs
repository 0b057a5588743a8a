using UnityEngine;

/// <summary>
/// A stage's life: Launch clears _finished and sets _started, Stop or _TryEnd sets _finished, and
/// only between those does _CanUpdate hold.
/// </summary>
public abstract class RoomStage : bl_PhotonHelper
{
    /// <summary>
    /// Is this stage being performed?.
    /// </summary>
    protected bool _started;

    /// <summary>
    /// The test has been terminated (eg. time, player turns).
    /// </summary>
    protected bool _finished;

    /// <summary>
    /// Whether the stage may update.
    /// </summary>
    protected bool _CanUpdate()
    {
        return (_started && !_finished && PhotonNetwork.room != null);
    }

    /// <summary>
    /// Only the master ends a stage; other clients keep updating until they are told to stop.
    /// </summary>
    protected void _TryEnd()
    {
        if (PhotonNetwork.isMasterClient)
        {
            _finished = true;
            _FireEndEvent();
        }
    }

    public delegate void StageEvent(RoomStage stage);

    public event StageEvent onStageEnded;
    
    private void _FireEndEvent()
    {
        if (onStageEnded != null)
        {
            onStageEnded(this);
        }
    }

    protected virtual void _InitProperties()
    {
    }
    
    public virtual void Launch()
    {
        _InitProperties();
        _started = true;
        _finished = false;
    }

    public virtual void Stop()
    {
        _finished = true;
    }
}
