/// <summary>
/// The screen the user is on. MGUI keeps the visited states in UIStatesList; going back pops them.
/// </summary>
public enum GUIState {
	None,
	UnInit,
	Inited,
	PromptUpdate,
	Prompt,
	ShopLogin,
	ShopLogOut,
	ViewA,
	ViewAPinPad,
	ViewT,
	ViewM,
	ViewOrder,
	ViewOrderSum,
	ViewGrT,
	ViewGrM,
	ViewGrP,
	EditorItem,
	EditorOrder,
	ViewCheckOut,
	Weighting,
	ViewFODates,
	ViewFO,
	ViewFOSum,
	ViewMenuItemDetail,
	ViewSettings,
	TableOpChossing,
	TableOpSplitting,
	ViewBar,
	GuideQuestions
}

/// <summary>
/// Normal toasts wait for the one on screen; KeepOn stays until another toast comes; Overide
/// replaces the one on screen and drops those waiting.
/// </summary>
public enum ToastType {
	Normal,
	KeepOn,
	Overide
}

/// <summary>
/// The colour a table or item shows for its order: Gray free or nothing to do, Yellow waiting,
/// Orange being processed, Green done, Red locked.
/// </summary>
public enum OrderState {
	Gray,
	Yellow,
	Orange,
	Green,
	Red
}

/// <summary>
/// The bar screen's state of a ticket or item.
/// </summary>
public enum BarState {
	None,
	New,
	Processed,
	Served,
	Cancelled,
	Finished,
	Hidden,
	UnKnown
}

/// <summary>
/// How the bar screen is driven: not chosen yet (None, Init), mouse buttons, touch, one tap per
/// item, or mouse relative to the tickets.
/// </summary>
public enum BarInputMode {
	None,
	Init,
	Mouse,
	Touch,
	EachItem,
	RelativeMouse
}

/// <summary>
/// The table order panel's placement: floating, docked beside the menu, minimised, or showing the
/// sum floating or docked.
/// </summary>
public enum Stt {
	Default,
	Float,
	Dock,
	Mini,
	SumFloat,
	SumDock
}

/// <summary>
/// A setting's value: an index into its option list, or a yes/no.
/// </summary>
public enum SettingValueType {
	sList,
	sBool
}

/// <summary>
/// What a key box takes, which decides the keyboard and how the text is read.
/// </summary>
public enum InputType {
	Search,
	Note,
	AppliedFee,
	LoginName,
	LoginPass,
	QuanOnTotal,
	CheckOutCash
}

/// <summary>
/// The app state kept in MA.State; the client uses no state other than None.
/// </summary>
public enum State {
	None
}
