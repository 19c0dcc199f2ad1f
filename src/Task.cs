/*
 * Runs a tree of tasks, each holding a small ring of process slots and its child tasks. Each slot
 * holds a delegate, a status, a timer, a counter, an object and a mode, and procPointer selects
 * the current slot, which every accessor reads and writes. RunTask runs the pre-list children,
 * then the current slot's delegate, then the post-list children, and returns how many delegates
 * were invoked. The top bits of a priority choose the pre or post list, and the low 28 bits choose
 * a node within it. Event tasks sit in a separate array and run only through RunEvent.
 */
#pragma warning disable 162

using System;
using System.Collections.Generic;

namespace Pritalor {
// タスク管理
public class Task {

	// コール定義
	public delegate void	Process( Task task );

	// 定数
	private const int		DEFAULT_PROC = 1;
	/// <summary>
	/// With the default of one slot, ChangeStatus wraps straight back to slot 0 (0+1 == 1 → 0), so
	/// it rewrites the current slot in place.
	/// </summary>
	private const int		DEFAULT_NODE = 1;

	/// <summary>
	/// PROC marks slots that SetProcess or ChangeProcess started, and STATUS marks slots that
	/// ChangeStatus pushed. ANY is a search wildcard in ChangeTaskPointer and is never stored.
	/// </summary>
	private const int		TASK_MODE_ANY = -1;
	private const int		TASK_MODE_STATUS = 0;
	private const int		TASK_MODE_PROC = 1;

	/// <summary>
	/// Bits 28 and up are read as a type by CreateTask and SetTask. HIGH gives 0 and puts the task
	/// in a pre list; LOW gives 1 and puts it in a post list. Example: LOW | 2 = 0x10000002 gives
	/// type 1 and node 2, and the node is clamped to taskNodeNum - 1.
	/// </summary>
	public const int		HIGH = 0x00000000;
	public const int		LOW = 0x10000000;

	public const int		INIT = 0;

	/// <summary>
	/// RunTask compares the current status with these values. SLEEP skips the task's own delegate
	/// and all its children; PAUSE skips only its own delegate.
	/// </summary>
	public const int		TASK_PAUSE = 0x70000000;
	public const int		TASK_SLEEP = 0x70000001;

	public enum	Event {
		EVENT_INIT = 0,

		/// <summary>
		/// Gives the event count that sizes eventList.
		/// </summary>
		EVENT_NUM,
	}

	// タスク用データ
	private class	TaskProcess {
		/// <summary>
		/// A new slot's mode is 0, which equals TASK_MODE_STATUS, so a fresh ring holds no PROC
		/// slot.
		/// </summary>
		public Process			proc;					// プロセス起動
		public int				status;					// ステータス
		public float			timer;					// タイマー
		public int				counter;				// カウンター
		public object			obj;					// 任意のオブジェクト保存
		public int				mode;					// プロセスまたはステータス
	}

	private string					taskID;					// タスクID

	/// <summary>
	/// CheckTaskPointer keeps this in the range 0 to taskProcNum - 1.
	/// </summary>
	private int						procPointer;			// 実行ポインタ
	private int						taskProcNum;			// プロセスの数
	private int						taskNodeNum;			// ノードの数
	private TaskProcess[]			taskProc;				// プロセス管理
	private Task					parentTask;				// 親タスク
	/// <summary>
	/// Indexed by node: node 0's children run before node 1's, on each side of the task's own
	/// delegate.
	/// </summary>
	private List<Task>[]			preTask;				// 実行前タスク
	private List<Task>[]			postTask;				// 実行後タスク

	/// <summary>
	/// Tasks here get no parent link and are not visited by RunTask, the searches or IsRunTask.
	/// </summary>
	private Task[]					eventList;				// イベントリスト

	//-----------------------
	// コンストラクタ・デストラクタ
	//-----------------------
	public			Task() {
		parentTask = null;

		// タスク初期化
		InitTask( DEFAULT_PROC, DEFAULT_NODE );

		eventList = new Task[(int)Event.EVENT_NUM];
	}

	//-----------------------
	~Task() {
	}

	//-----------------------
	// タスク初期化
	//-----------------------
	public void		InitTask( int proc, int node ) {
		// Replaces every slot and child list, so any existing children are dropped. proc must be
		// at least 1 because each accessor indexes taskProc[procPointer], and node must be at
		// least 1 or the priority clamp yields index -1.
		taskProc = new TaskProcess[proc];
		for ( int i = 0; i < proc; i++ ) {
			taskProc[i] = new TaskProcess();
		}

		preTask = new List<Task>[node];
		postTask = new List<Task>[node];
		for ( int i = 0; i < node; i++ ) {
			preTask[i] = new List<Task>();
			postTask[i] = new List<Task>();
		}

		procPointer = 0;
		taskProcNum = proc;
		taskNodeNum = node;
	}

	//-----------------------
	// タスクID設定
	//-----------------------
	public void		SetTaskID( string name ) {
		taskID = name;
	}

	//-----------------------
	// タスクID取得
	//-----------------------
	public string	GetTaskID() {
		return taskID;
	}

	//-----------------------
	// タイマーの設定
	//-----------------------
	public void		SetTimer( float timer ) {
		// Like every timer, counter and object accessor, this touches only the current slot, so
		// values set before a ChangeStatus or ChangeProcess stay behind in the earlier slot.
		taskProc[procPointer].timer = timer;
	}

	//-----------------------
	// タイマーの設定(足す)
	//-----------------------
	public float	AddTimer( float timer ) {
		return taskProc[procPointer].timer += timer;
	}

	//-----------------------
	//タイマーの取得
	//-----------------------
	public float	GetTimer() {
		return taskProc[procPointer].timer;
	}

	//-----------------------
	// カウンターの設定
	//-----------------------
	public void		SetCounter( int counter ) {
		taskProc[procPointer].counter = counter;
	}

	//-----------------------
	// カウンターの設定(足す)
	//-----------------------
	public int		AddCounter( int counter ) {
		return taskProc[procPointer].counter += counter;
	}

	//-----------------------
	// カウンターの取得
	//-----------------------
	public int		GetCounter() {
		return taskProc[procPointer].counter;
	}

	//-----------------------
	// オブジェクトの設定
	//-----------------------
	public void		SetObject( object obj ) {
		taskProc[procPointer].obj = obj;
	}

	//-----------------------
	// オブジェクトの取得
	//-----------------------
	public object	GetObject() {
		return taskProc[procPointer].obj;
	}

	//-----------------------
	// オブジェクトの取得
	//-----------------------
	public T		GetObject<T>() {
		// Throws InvalidCastException when the stored object is another type, and
		// NullReferenceException when it is null and T is a value type.
		return (T)taskProc[procPointer].obj;
	}

	//-----------------------
	// ステータス取得
	//-----------------------
	public int		GetStatus() {
		return taskProc[procPointer].status;
	}

	//-----------------------
	// ステータス変更
	//-----------------------
	public void		ChangeStatus( int stat ) {
		// Moves to the next slot, wrapping at the end, and resets that slot. It then copies the
		// old slot's delegate into it, so the same process keeps running under the new status. The
		// earlier slot stays intact so ReturnStatus can step back to it. Example: with 3 slots and
		// the pointer at 2, the new status lands in slot 0.
		TaskProcess	proc = taskProc[procPointer];

		procPointer++;
		if ( procPointer == taskProcNum ) {
			procPointer = 0;
		}

		TaskProcess	p = taskProc[procPointer];
		p.status = stat;
		p.timer = 0.0f;
		p.counter = 0;
		p.obj = null;
		p.mode = TASK_MODE_STATUS;
		p.proc = proc.proc;
	}

	//-----------------------
	// ステータス次へ変更
	//-----------------------
	public void		ChangeNextStatus() {
		ChangeStatus( GetStatus() + 1 );
	}

	//-----------------------
	// ステータス変更
	//-----------------------
	public void		SetStatus( int stat ) {
		// Changes the status in place, with no new slot; the mode and the delegate are kept.
		TaskProcess	proc = taskProc[procPointer];

		proc.status = stat;
		proc.timer = 0.0f;
		proc.counter = 0;
		proc.obj = null;
	}

	//-----------------------
	// ステータス次へ変更
	//-----------------------
	public void		SetNextStatus() {
		this.SetStatus( GetStatus() + 1 );
	}

	//-----------------------
	// ステータス戻し
	//-----------------------
	public void		ReturnStatus() {
		// Steps back only when the current slot was pushed by ChangeStatus, so a process slot is
		// never left this way.
		if ( taskProc[procPointer].mode == TASK_MODE_STATUS ) {
			procPointer = CheckTaskPointer( procPointer - 1 );
		}
	}

	//-----------------------
	// プロセス指定
	//-----------------------
	public void		SetProcess( Process proc ) {
		// Searches backwards from the current slot, including it, for the nearest PROC slot, then
		// resets that slot and installs the delegate. If no slot is PROC, as in a fresh task, the
		// pointer stays put and the current slot is used.
		ChangeTaskPointer( -1, TASK_MODE_PROC );

		InitTaskPointerProc( TASK_MODE_PROC );
		taskProc[procPointer].proc = proc;
	}

	//-----------------------
	// プロセス指定
	//-----------------------
	public void		SetProcess( string name, Process proc ) {
		taskID = name;

		ChangeTaskPointer( -1, TASK_MODE_PROC );

		InitTaskPointerProc( TASK_MODE_PROC );
		taskProc[procPointer].proc = proc;
	}

	//-----------------------
	// プロセス変更
	//-----------------------
	public void		ChangeProcess( Process proc ) {
		// Moves one slot forward and marks it PROC, so the SetProcess call below finds it at once.
		// The previous process's slot is left for ReturnProcess.
		ChangeTaskPointer( 1 );

		InitTaskPointerProc( TASK_MODE_PROC );

		SetProcess( proc );
	}

	//-----------------------
	// プロセス戻し
	//-----------------------
	public void		ReturnProcess() {
		// Finds the nearest PROC slot at or before the pointer, then steps one slot further back
		// whatever that slot's mode is. Example: slots [A, B], both PROC, with the pointer at 1:
		// the pointer stays at 1, then steps back to 0, so A runs again.
		ChangeTaskPointer( -1, TASK_MODE_PROC );
		procPointer = CheckTaskPointer( procPointer - 1 );
	}

	//-----------------------
	// プロセス終了
	//-----------------------
	public void		EndProcess() {
		// Clears only slot 0 and leaves the pointer there. With a null delegate, RunProcess
		// returns 0 and IsRunProcess returns false; the other slots keep their contents.
		procPointer = 0;
		InitTaskPointerProc( TASK_MODE_PROC );
	}

	//-----------------------
	// タスク生成(空)
	//-----------------------
	public Task		CreateTask( int priority = LOW ) {
		// The child gets the default sizes of one slot and one node.
		Task task = new Task();
		task.parentTask = this;

		// The shift is arithmetic, so a negative priority gives a negative type and goes to a pre
		// list; the mask clears the sign before the clamp.
		int	type = priority >> 28;
		priority &= 0x0FFFFFFF;
		priority = Math.Min( priority, taskNodeNum -1 );
		if ( type > 0 ) {
			postTask[priority].Add( task );
		}
		else {
			preTask[priority].Add( task );
		}
		return( task );
	}

	//-----------------------
	// タスク生成(プロセス付き)
	//-----------------------
	public Task		CreateTask( Process proc, int priority = LOW ) {
		Task task = this.CreateTask( priority );
		task.SetProcess( proc );
		return( task );
	}

	//-----------------------
	// タスク生成(ID付き)
	//-----------------------
	public Task		CreateTask( string name, int priority = LOW ) {
		Task task = this.CreateTask( priority );
		task.SetTaskID( name );
		return( task );
	}

	//-----------------------
	// タスク生成(ID・プロセス付き)
	//-----------------------
	public Task		CreateTask( string name, Process proc, int priority = LOW ) {
		Task task = this.CreateTask( priority );
		task.SetTaskID( name);
		task.SetProcess( proc );
		return( task );
	}

	//-----------------------
	// タスク生成(空)
	//-----------------------
	public T		CreateTask<T>( int priority = LOW ) where T : Task, new() {
		// Identical to the non-generic CreateTask except that the child is built with T's
		// parameterless constructor.
		T task = new T();
		task.parentTask = this;

		int	type = priority >> 28;
		priority &= 0x0FFFFFFF;
		priority = Math.Min( priority, taskNodeNum -1 );
		if ( type > 0 ) {
			postTask[priority].Add( task );
		}
		else {
			preTask[priority].Add( task );
		}
		return( task );
	}

	//-----------------------
	// タスク生成(プロセス付き)
	//-----------------------
	public T		CreateTask<T>( Process proc, int priority = LOW ) where T : Task, new() {
		T task = this.CreateTask<T>( priority );
		task.SetProcess( proc );
		return( task );
	}

	//-----------------------
	// タスク生成(ID付き)
	//-----------------------
	public T		CreateTask<T>( string name, int priority = LOW ) where T : Task, new() {
		T task = this.CreateTask<T>( priority );
		task.SetTaskID( name );
		return( task );
	}

	//-----------------------
	// タスク生成(ID・プロセス付き)
	//-----------------------
	public T		CreateTask<T>( string name, Process proc, int priority = LOW ) where T : Task, new() {
		T task = this.CreateTask<T>( priority );
		task.SetTaskID( name);
		task.SetProcess( proc );
		return( task );
	}

	//-----------------------
	// タスク設定
	//-----------------------
	public void		SetTask( Task task, int priority = LOW ) {
		// Same split as CreateTask; the task becomes this task's child.
		task.parentTask = this;
		// A task that already sits in another list stays there as well, so RunTask can reach it
		// twice.
		int	type = priority >> 28;
		priority &= 0x0FFFFFFF;

		priority = Math.Min( priority, taskNodeNum - 1 );
		if ( type > 0 ) {
			postTask[priority].Add( task );
		}
		else {
			preTask[priority].Add( task );
		}
	}

	//-----------------------
	// タスク設定
	//-----------------------
	public void		SetTask( string name, Task task, int priority = LOW ) {
		task.SetTaskID( name );

		SetTask( task, priority );
	}

	//-----------------------
	// タスク探索（リスト）
	//-----------------------
	public Task[]	SearchTaskList( bool recursive = false ) {
		// Collects children node by node, the pre list before the post list. With recursive set,
		// each child is followed at once by all its descendants.
		List<Task>	list = new List<Task>();

		for ( int i = 0; i < taskNodeNum; i++ ) {
			foreach ( Task t in preTask[i] ) {
				list.Add( t );
				if ( recursive ) {
					list.AddRange( t.SearchTaskList( recursive ) );
				}
			}
			foreach ( Task t in postTask[i] ) {
				list.Add( t );
				if ( recursive ) {
					list.AddRange( t.SearchTaskList( recursive ) );
				}
			}
		}
		return( list.ToArray() );
	}

	//-----------------------
	// タスク探索（リスト・名前）
	//-----------------------
	public Task[]	SearchTaskList( string name, bool recursive = false ) {
		// Recurses into non-matching children too, so matches deeper in the tree are still found.
		List<Task>	list = new List<Task>();

		for ( int i = 0; i < taskNodeNum; ++i ) {
			foreach ( Task t in preTask[i] ) {
				if ( t.GetTaskID() == name ) {
					list.Add( t );
				}
				if ( recursive ) {
					list.AddRange( t.SearchTaskList( name, recursive ) );
				}
			}
			foreach ( Task t in postTask[i] ) {
				if ( t.GetTaskID() == name ) {
					list.Add( t );
				}
				if ( recursive ) {
					list.AddRange( t.SearchTaskList( name, recursive ) );
				}
			}
		}
		return( list.ToArray() );
	}

	//-----------------------
	// タスク探索（１つ）
	//-----------------------
	public Task		SearchTask() {
		// Returns the first direct child in node order, pre list first, or null when there are
		// none.
		List<Task>	list = new List<Task>();

		for ( int i = 0; i < taskNodeNum; ++i ) {
			foreach ( Task t in preTask[i] ) {
				return( t );
			}
			foreach ( Task t in postTask[i] ) {
				return( t );
			}
		}
		return( null );
	}

	//-----------------------
	// タスク探索（１つ・名前）
	//-----------------------
	public Task		SearchTask( string name, bool recursive = false ) {
		// Searches depth-first and returns the first match. IDs are compared by string value, so a
		// null name matches children whose ID was never set.
		Task search;

		for ( int i = 0; i < taskNodeNum; i++ ) {
			foreach ( Task t in preTask[i] ) {
				if ( t.GetTaskID() == name ) {
					return t;
				}
				if ( recursive ) {
					search = t.SearchTask( name, recursive );
					if ( search != null ) {
						return( search );
					}
				}
			}
			foreach ( Task t in postTask[i] ) {
				if ( t.GetTaskID() == name ) {
					return t;
				}
				if ( recursive ) {
					search = t.SearchTask( name, recursive );
					if ( search != null ) {
						return( search );
					}
				}
			}
		}
		return( null );
	}

	//-----------------------
	// タスク削除
	//-----------------------
	public void		DeleteTask() {
		// Only unlinks the children. Their parentTask fields and their own subtrees are left as
		// they were.
		for ( int i = 0; i < taskNodeNum; i++ ) {
			preTask[i].RemoveAll( task => true );
			postTask[i].RemoveAll( task => true );
		}
	}

	//-----------------------
	// タスク削除(名前)
	//-----------------------
	public void		DeleteTask( string name ) {
		for ( int i = 0; i < taskNodeNum; i++ ) {
			preTask[i].RemoveAll( task => task.taskID == name );
			postTask[i].RemoveAll( task => task.taskID == name );
		}
	}

	//-----------------------
	// タスク削除(オブジェクト)
	//-----------------------
	public void		DeleteTask( Task obj ) {
		for ( int i = 0; i < taskNodeNum; i++ ) {
			preTask[i].RemoveAll( task => task == obj );
			postTask[i].RemoveAll( task => task == obj );
		}
	}

	//-----------------------
	// 親タスク取得
	//-----------------------
	public Task		GetParentTask() {
		return( parentTask );
	}

	//-----------------------
	// 親タスク取得(名前)
	//-----------------------
	public Task		GetParentTask( string name ) {
		Task obj = null;

		// Checks ancestors only, starting from the parent, and returns null when none has the
		// name.
		for ( Task task = parentTask; task != null; task = task.parentTask ) {
			if ( task.GetTaskID() == name ) {
				obj = task;
				break;
			}
		}

		return( obj );
	}

	//-----------------------
	// 起源タスク取得
	//-----------------------
	public Task		GetOriginTask() {
		// Returns this task itself when it has no parent.
		Task task = this;

		while( task.parentTask != null ) {
			task = task.parentTask;
		}

		return( task );
	}

	//-----------------------
	// タスク実行
	//-----------------------
	public int		RunTask() {
		// foreach enumerates the child lists, so a delegate that adds or removes a child in a list
		// being enumerated makes List throw InvalidOperationException.
		int	count = 0;

		if ( GetStatus() == TASK_SLEEP ) {
			return( count );
		}

		for ( int i = 0; i < taskNodeNum; i++ ) {
			foreach ( Task p in preTask[i] ) {
				count += p.RunTask();
			}
		}

		// The status is read again here, so a pre child that changed this task's status during its
		// own run is seen.
		if ( GetStatus() != TASK_PAUSE ) {
			count += RunProcess();
		}

		for ( int i = 0; i < taskNodeNum; i++ ) {
			foreach ( Task p in postTask[i] ) {
				count += p.RunTask();
			}
		}

		return( count );
	}

	//-----------------------
	// タスク稼働確認
	//-----------------------
	public bool		IsRunTask() {
		// True if this task or any descendant has a delegate in its current slot. Pause and sleep
		// are ignored.
		if ( IsRunProcess() ) {
			return( true );
		}

		for ( int i = 0; i < taskNodeNum; i++ ) {
			foreach ( Task p in preTask[i] ) {
				if ( p.IsRunTask() ) {
					return( true );
				}
			}
		}

		for ( int i = 0; i < taskNodeNum; i++ ) {
			foreach ( Task p in postTask[i] ) {
				if ( p.IsRunTask() ) {
					return( true );
				}
			}
		}

		return( false );
	}

	//-----------------------
	// プロセス存在確認
	//-----------------------
	public bool		IsRunProcess() {
		TaskProcess	 proc = taskProc[procPointer];
		if ( proc.proc == null ) {
			return( false );
		}
		return( true );
	}

	//-----------------------
	// イベント創成
	//-----------------------
	public Task		CreateEvent( Event ev ) {
		// Replaces any task already held for this event. The new task has no parent, so
		// GetParentTask from it returns null.
		Task task = new Task();
		eventList[(int)ev] = task;
		return( task );
	}

	//-----------------------
	// イベント創成(プロセス付き)
	//-----------------------
	public Task		CreateEvent( Event ev, Process proc ) {
		Task task = this.CreateEvent( ev );
		task.SetProcess( proc );
		return( task );
	}

	//-----------------------
	// イベント創成(ID付き)
	//-----------------------
	public Task		CreateEvent( Event ev, string name ) {
		Task task = this.CreateEvent( ev );
		task.SetTaskID( name );
		return( task );
	}

	//-----------------------
	// イベント創成(ID・プロセス付き)
	//-----------------------
	public Task		CreateEvent( Event ev, string name, Process proc ) {
		Task task = this.CreateEvent( ev );
		task.SetTaskID( name);
		task.SetProcess( proc );
		return( task );
	}

	//-----------------------
	// イベント削除
	//-----------------------
	public void		DeleteEvent() {
		for ( int i = 0; i < (int)Event.EVENT_NUM; i++ ) {
			eventList[i] = null;
		}
	}

	//-----------------------
	// イベント削除(名前)
	//-----------------------
	public void		DeleteEvent( Event ev ) {
		if ( eventList[(int)ev] != null ) {
			eventList[(int)ev] = null;
		}
	}

	//-----------------------
	// イベント削除(名前)
	//-----------------------
	public void		DeleteEvent( string name ) {
		// Clears every event whose task has this ID, not just the first.
		for ( int i = 0; i < (int)Event.EVENT_NUM; i++ ) {
			if ( eventList[i] != null ) {
				if ( eventList[i].GetTaskID() == name ) {
					eventList[i] = null;
				}
			}
		}
	}

	//-----------------------
	// エベント実行
	//-----------------------
	public void		RunEvent( Event ev ) {
		// Runs the event task's whole subtree through RunTask; the count is discarded.
		if ( eventList[(int)ev] != null ) {
			eventList[(int)ev].RunTask();
		}
	}

	//-----------------------
	// エベント実行(名前)
	//-----------------------
	public void		RunEvent( string name ) {
		for ( int i = 0; i < (int)Event.EVENT_NUM; i++ ) {
			if ( eventList[i] != null ) {
				if ( eventList[i].GetTaskID() == name ) {
					eventList[i].RunTask();
				}
			}
		}
	}

	//-----------------------
	// タスクポインタ変更
	//-----------------------
	private void	ChangeTaskPointer( int search, int mode = TASK_MODE_ANY ) {
		if ( search < 0 ) {
			int pointer = procPointer;
			// Walks backwards at most taskProcNum slots, so each slot is checked once. If none
			// matches, procPointer is left unchanged.
			for ( int i = 0; i < taskProcNum; i++ ) {
				if ( taskProc[pointer].mode == mode
				  || mode == TASK_MODE_ANY ) {
					procPointer = pointer;
					break;
				}
				pointer = CheckTaskPointer( pointer + search );
			}
		}
		else {
			// A positive search jumps forward directly; ChangeProcess passes 1.
			procPointer = CheckTaskPointer( procPointer + search );
		}
	}

	//-----------------------
	// タスクポインタ確認
	//-----------------------
	private int		CheckTaskPointer( int pointer ) {
		// Wraps by one step only. Example: with 3 slots, -1 becomes 2 and 3 becomes 0, but 5 also
		// becomes 0.
		if ( pointer >= taskProcNum ) {
			pointer = 0;
		}
		else if ( pointer < 0 ) {
			pointer = taskProcNum -1;
		}

		return( pointer );
	}

	//-----------------------
	// タスクポインタ初期化
	//-----------------------
	private void	InitTaskPointerProc( int mode ) {
		// Unlike SetStatus, this also clears the delegate and sets the status to INIT, leaving the
		// slot empty until a caller installs one.
		TaskProcess	proc = taskProc[procPointer];

		proc.status = INIT;
		proc.timer = 0.0f;
		proc.counter = 0;
		proc.obj = null;
		proc.proc = null;
		proc.mode = mode;
	}

	//-----------------------
	// タスク実行プロセス
	//-----------------------
	private int		RunProcess() {
		TaskProcess proc = taskProc[procPointer];

		if ( proc.proc == null ) {
			return( 0 );
		}

		// The delegate may move procPointer or replace slots during the call; the return is still
		// 1 because one delegate was invoked.
		proc.proc( this );

		return( 1 );
	}
}

}
