using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Completion flag of a group of coroutines: done when set and every child is done.
/// </summary>
public class Response
{
    private bool _isDone;

    public List<Response> Childs = new List<Response>();

    public bool IsDone
    {
        get { return _isDone && Childs.All(x => x.IsDone); }
        set { _isDone = value; }
    }
}

public static class BattleExtensions
{
    public static Response ResponseCoroutine(this MonoBehaviour behaviour, IEnumerator routine)
    {
        Response response = new Response();
        behaviour.StartCoroutine(RunToResponse(behaviour, routine, response));
        return response;
    }

    private static IEnumerator RunToResponse(MonoBehaviour behaviour, IEnumerator routine, Response response)
    {
        yield return behaviour.StartCoroutine(routine);
        response.IsDone = true;
    }

    /// <summary>
    /// Takes the transform at the index (round robin) and moves the index on.
    /// </summary>
    public static Transform TakeNext(this IEnumerable<Transform> transforms, ref int index)
    {
        List<Transform> list = transforms.ToList();
        Transform next = list[index % list.Count];
        index++;
        return next;
    }
}
