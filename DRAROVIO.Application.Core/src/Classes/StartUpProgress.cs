/*
 * Tracks startup progress as a step total, a completed-step count and a whole-number percentage
 * that is recomputed whenever either changes. Each recompute fires the change callback. Messages
 * accumulate in a list that Log joins by line, and the newest is kept in LastMessage. The
 * completion and error callbacks are awaited only when set. The setters return the same instance,
 * so calls chain.
 */
using System.Text;

namespace DRAROVIO.Application.Core.Classes;

public sealed class StartUpProgress
{
    private List<string> _messages = new();

    private Action<StartUpProgress>? _changeCallback;
    private Func<ValueTask>? _completeCallback;
    private Func<Exception, ValueTask>? _errorCallback;

    public string? LastMessage { get; private set; }

    public int StepCount { get; private set; }
    public int CurrentStep { get; private set; }
    public int Progress { get; private set; }

    /// <summary>
    /// Log is rebuilt on every read, with each message ending in a line break.
    /// </summary>
    public string Log
    {
        get
        {
            var builder = new StringBuilder();
            foreach (var item in _messages)
            {
                builder.AppendLine(item.ToString());
            }
            return builder.ToString();
        }
    }

    public StartUpProgress AddStepCount(int count)
    {
        StepCount += count;

        UpdateProgress();
        return this;
    }

    /// <summary>
    /// SetMessage does not call HasChanged, so a change callback sees a new message only at the
    /// next step change.
    /// </summary>
    public StartUpProgress SetMessage(string message)
    {
        _messages.Add(message);
        LastMessage = message;
        return this;
    }

    public StartUpProgress CompleteCurrentStep()
    {
        CurrentStep++;

        UpdateProgress();
        return this;
    }

    public StartUpProgress SetChangeCallback(Action<StartUpProgress>? callback)
    {
        _changeCallback = callback;
        return this;
    }

    public StartUpProgress SetCompleteCallback(Func<ValueTask>? callback)
    {
        _completeCallback = callback;
        return this;
    }

    public StartUpProgress SetErrorCallback(Func<Exception, ValueTask>? callback)
    {
        _errorCallback = callback;
        return this;
    }

    public void HasChanged()
    {
        _changeCallback?.Invoke(this);
    }

    public async ValueTask OnCompleteAsync()
    {
        if (_completeCallback != null)
        {
            await _completeCallback.Invoke();
        }
    }

    public async ValueTask OnErrorAsync(Exception ex)
    {
        if (_errorCallback != null)
        {
            await _errorCallback.Invoke(ex);
        }
    }

    private void UpdateProgress()
    {
        // Integer division truncates: 2 of 3 steps gives 200 / 3 = 66. A zero total yields 0 and
        // avoids dividing by zero.
        Progress = StepCount == 0 ? 0 : 100 * CurrentStep / StepCount;
        HasChanged();
    }
}
