// Stands in for the Google Analytics v4 plugin: the GoogleAnalyticsV4 component (StartSession, LogEvent) and the
// fluent EventHitBuilder. Events are printed (Debug.Log), not sent. Leaves out the other hit types, settings and
// dispatching.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("GoogleAnalyticsV4: session started");
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("GoogleAnalyticsV4: event " + builder);
    }
}

public class EventHitBuilder
{
    private string _category;
    private string _action;
    private string _label;
    private readonly SortedDictionary<string, string> _custom = new SortedDictionary<string, string>();

    public EventHitBuilder SetEventCategory(string category) { _category = category; return this; }
    public EventHitBuilder SetEventAction(string action) { _action = action; return this; }
    public EventHitBuilder SetEventLabel(string label) { _label = label; return this; }
    public EventHitBuilder SetCustomMetric(int index, string value) { _custom["metric" + index] = value; return this; }
    public EventHitBuilder SetCustomDimension(int index, string value) { _custom["dimension" + index] = value; return this; }

    public override string ToString()
    {
        return string.Join(" ", new[] { _category, _action, _label }.Where(part => part != null)
            .Concat(_custom.Select(pair => pair.Key + "=" + pair.Value)));
    }
}
