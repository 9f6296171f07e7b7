// Stands in for Unity's coroutine types: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Jumps from 0 to 1 when done, where Unity also reports progress in between.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal readonly string _method;
		internal bool _done;
		internal object _wait;
		internal int _readyFrame, _nullStreak;
		internal float _due;
		readonly List<Coroutine> _waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			_owner = owner;
			_routine = routine;
			_method = method;
		}

		internal void Step()
		{
			bool more;
			try { more = _routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (_done) return;
			if (!more) { Finish(); return; }
			var wait = _routine.Current;
			if (wait is IEnumerator nested) wait = _owner.StartCoroutine(nested);
			_nullStreak = wait == null || wait is int ? _nullStreak + 1 : 0;
			_wait = wait;
			_readyFrame = wait is WaitForEndOfFrame && Engine.InFrame && !Engine.InEndOfFrame ? Time.frameCount : Time.frameCount + 1;
			if (wait is WaitForSeconds s) _due = Time.time + s._seconds;
			if (wait is Coroutine child)
			{
				if (child._done) _wait = null; else child._waiters.Add(this);
			}
		}

		void Finish()
		{
			_done = true;
			Engine.Coroutines.Remove(this);
			foreach (var w in _waiters.ToArray())
				if (!w._done && w._wait == this) w.Step();
		}

		internal void Stop() { _done = true; Engine.Coroutines.Remove(this); }

		internal bool Ready(bool endOfFrame)
		{
			if (_done || Time.frameCount < _readyFrame || _wait is Coroutine) return false;
			if (_wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (_wait is WaitForSeconds) return Time.time >= _due;
			if (_wait is AsyncOperation op) return op.isDone;
			if (_wait is WWW www) return www.isDone;
			return true;
		}

		internal bool Busy { get { return !(_wait is Coroutine) && _nullStreak < Engine.PollFrames; } }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		internal static readonly List<WWW> Open = new List<WWW>();
		readonly Task<byte[]> _task;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();

		public WWW(string url)
		{
			this.url = url;
			_task = Fetch(Redirect(url));
			Open.Add(this);
		}

		static string Redirect(string url)
		{
			var wwwBase = Environment.GetEnvironmentVariable("METRO_WWW_BASE");
			// When METRO_WWW_BASE is set, each address keeps only its path and query and is sent
			// to that base instead; Unity's WWW has no such redirect.
			return string.IsNullOrEmpty(wwwBase) ? url : wwwBase.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		async Task<byte[]> Fetch(string address)
		{
			using (var response = await Http.GetAsync(address, _cancel.Token))
			{
				if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return await response.Content.ReadAsByteArrayAsync();
			}
		}

		public string url { get; }
		public bool isDone { get { return _task.IsCompleted; } }
		public string error
		{
			get
			{
				if (!_task.IsCompleted || _task.Status == TaskStatus.RanToCompletion) return null;
				return _task.IsCanceled ? "aborted" : (_task.Exception.InnerException ?? _task.Exception).Message;
			}
		}
		public byte[] bytes { get { return _task.Status == TaskStatus.RanToCompletion ? _task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public void Dispose() { _cancel.Cancel(); Open.Remove(this); }
	}
}
