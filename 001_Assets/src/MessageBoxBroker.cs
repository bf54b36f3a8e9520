using System;
using System.Collections.Generic;

//	one message window at a time : the next one is shown when the current one closes
public class MessageBoxBroker {
	private static MessageBoxBroker instance;

	private Queue<Action> waiting = new Queue<Action>();
	private bool showing;

	public static MessageBoxBroker GetInstance () {
		if ( instance == null ) {
			instance = new MessageBoxBroker();
		}
		return instance;
	}

	public void SetMessageBoxShow ( Action show ) {
		if ( showing ) {
			waiting.Enqueue( show );
		} else {
			showing = true;
			show();
		}
	}

	public void SetMessageBoxClosed () {
		if ( waiting.Count > 0 ) {
			waiting.Dequeue()();
		} else {
			showing = false;
		}
	}
}
