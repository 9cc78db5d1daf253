/*
 * Drives an on-screen keyboard that edits whichever KBBox is stored in curBox. Taps from KBKey and
 * physical keys caught in OnGUI both end in the KeyInput overloads. These append to the box's
 * strVal, refresh its label (masked with asterisks for login passwords) and then call
 * SuggestionsOrSearch, which updates the three suggestion labels or passes the text to the table
 * and menu searches. OpenKeyBoard needs curBox set first: it picks the alphabetic or numeric pad,
 * the Enter icon and the currency column, then plays the slide-in tween. CloseKeyBoard plays the
 * tween back, and kbMoving stays true until DoneTween. SuggestCash computes round cash amounts for
 * the checkout box.
 */
using UnityEngine;
using Coffee.Business;
using Coffee.Data;

public class KBInput : MonoBehaviour
{
	public GO_TableOrder	go_TableOrder;
	public Operator			op;
	public GameObject		ObjGrKeyBoard;
    public ViewTable		viewTable;
    public ViewMenu			viewMenu;
    public GO_CheckOut		goCheckOut;
    
	public GameObject 	objGr;
    public UILabel		lbTopBar;
	
	// input box
    public KBKey[]		allKeys;
	/// <summary>
	/// The box being edited; every input, currency and suggestion method returns early while it is
	/// null, and Enter on a non-note box sets it back to null.
	/// </summary>
	public KBBox		curBox;
    public UIPlayTween  twKB;
	public GameObject	kbPadAlphabet;
	public GameObject	kbPadNumeric;
	public GameObject	colNumeric;
	public GameObject	colCurrency;
    public GameObject	grSuggestions; 
	
	/// <summary>
	/// Raised on each accepted key with only the key type, after the first-interaction handling but
	/// before the box text changes.
	/// </summary>
	public static event System.EventHandler<GenericEventArgs> OnKBInput;
    public bool usePercent = true;
    public KBKey commaKey;
    public UILabel lbCommaKey;
    public UI2DSprite iconKeyEnterA;
    public UI2DSprite iconKeyEnterN;
    public Sprite iconEnter;
    public Sprite iconHideKB;

    /// <summary>
    /// Decimal separator copied onto the comma key when a number box opens.
    /// </summary>
    public string sepeDec;
    public string sepeGr;

	/// <summary>
	/// True while the slide tween runs; set by OpenKeyBoard and CloseKeyBoard, cleared by DoneTween
	/// or by a close request while the keyboard is already hidden.
	/// </summary>
	public bool   kbMoving;
	
	public UIToggle		togglePercent;
	public UILabel		lbCurCurrency;
	public UILabel[]	labelSuggs;
	public UILabel		lbSuggestA;
	public UILabel		lbSuggestB;
	public UILabel		lbSuggestC;
	
	public KBBox		shopPassBox;
	Event				curEvent;
	
	void Start()
	{
		// Publishes the keyboard's root object so MGUI can reach it.
		MGUI.ObjGrKeyBoard = objGr;
	}
	#region Keyboard
	/// <summary>
	/// Appends a text key. In a Note box the comma key types a line break, since notes are
	/// multi-line. For LoginPass on mobile every character except the newest is shown as an
	/// asterisk, so typing a then b displays *b; on other platforms all characters are masked.
	/// </summary>
	public void KeyInput(KeyType kType, string val)
	{
		if (curBox == null) {
			return;
		}

		// Must run before the append: on a box's first keystroke it empties the preset content, so
		// the key replaces that content instead of adding to it.
		HadInteractionOrNot();

		if (OnKBInput != null) OnKBInput (this, new GenericEventArgs (kType));
		
		if (curBox.inputType == InputType.Note && val == ",") {
			val = "\n";
		}

		curBox.strVal += val;

		if (curBox.inputType == InputType.LoginPass) {
			string strPass = string.Empty;
			if (Application.isMobilePlatform) {
				while (strPass.Length < curBox.strVal.Length - 1)
					strPass += "*";
				strPass += val;
			} else {
				while(strPass.Length < curBox.strVal.Length)
					strPass += "*";
			}
			curBox.lb.text = curBox.strDisp = strPass;

		} else {
			curBox.lb.text = curBox.strVal;
		}
		SuggestionsOrSearch();
		
	}

	/// <summary>
	/// Same flow as the text overload, for digit keys and for Thousand keys, which send their
	/// valueInt. It also refreshes the checkout change display.
	/// </summary>
	public void KeyInput(KeyType kType, int val)
	{
		if (curBox == null) {
			return;
		}
		
		HadInteractionOrNot();
		
		if (OnKBInput != null) OnKBInput (this, new GenericEventArgs (kType));

		curBox.strVal += val.ToString();

		if (curBox.inputType == InputType.LoginPass) {
			string strPass = string.Empty;
			if (Application.isMobilePlatform) {
				while (strPass.Length < curBox.strVal.Length - 1)
					strPass += "*";
				strPass += val;
			} else {
				while(strPass.Length < curBox.strVal.Length)
					strPass += "*";
			}
			curBox.lb.text = curBox.strDisp = strPass;

		} else {
			curBox.lb.text = curBox.strVal;
		}

		if (curBox.inputType == InputType.CheckOutCash) {
			// Recomputes the change shown at checkout from the raw typed string after each digit.
			goCheckOut.layout.DisplayChange(curBox.strVal);
		}
		SuggestionsOrSearch();
	}

	/// <summary>
	/// Handles keys without a value: pad switching, backspace, Enter, Shift, space and the literal
	/// triple-zero key.
	/// </summary>
	public void KeyInput(KeyType kType)
	{
		if (curBox == null) {
			return;
		}

		HadInteractionOrNot();
		
		if (OnKBInput != null) OnKBInput (this, new GenericEventArgs (kType));

		switch (kType)
		{
		case KeyType.SwitchAlphabet:
			kbPadAlphabet.SetActive(true);
			kbPadNumeric.SetActive(false);
			break;
		case KeyType.SwitchNumeric:
			kbPadAlphabet.SetActive(false);
			kbPadNumeric.SetActive(true);
			break;
		// Copies all but the last character; on an empty value the loop runs zero times and the
		// value stays empty. A password is redrawn fully masked, so the one character left visible
		// on mobile is hidden again.
		case KeyType.BackSpace:
			string str = string.Empty;
			for (int i = 0; i < curBox.strVal.Length - 1; i++) {
				str += curBox.strVal[i];
			}
			curBox.strVal = str;
			if(curBox.inputType == InputType.LoginPass){
				string strPass = string.Empty;
				for (int i = 0; i < curBox.strVal.Length; i++) 
					strPass += "*";
				curBox.lb.text = curBox.strDisp = strPass;
			}else{
				curBox.lb.text = curBox.strVal;
			}
			if (curBox.inputType == InputType.CheckOutCash) {
				goCheckOut.layout.DisplayChange(curBox.strVal);
			}
			SuggestionsOrSearch();
			break;
		// Enter adds a line break inside notes; elsewhere it deselects the box, drops it as
		// current and slides the keyboard away, so later keys are ignored until a box is set
		// again.
		case KeyType.Enter:
			if (curBox.inputType == InputType.Note)
			{
				curBox.strVal += "\n";
				curBox.lb.text = curBox.strVal;
			}
			else
			{
				curBox.Selection(false);
                curBox = null;
				CloseKeyBoard();
			}
            break;
		case KeyType.Shilf:
			ChangeCase();
			break;
		case KeyType.Space:
			curBox.strVal += " ";
			if (curBox.inputType != InputType.LoginPass){
				curBox.lb.text = curBox.strVal;
			}
			SuggestionsOrSearch();
			break;
		// Appends 000, so 5 becomes 5000; for passwords only three asterisks are added to the
		// label.
		case KeyType.Thousand:
			curBox.strVal += "000";
			if(curBox.inputType == InputType.LoginPass)
				curBox.lb.text += "***";
			else
				curBox.lb.text = curBox.strVal;	
			
			if (curBox.inputType == InputType.CheckOutCash) {
				goCheckOut.layout.DisplayChange(curBox.strVal);
			}
			SuggestionsOrSearch();
			break;
		}
	}

	/// <summary>
	/// Runs on every key. It removes the caret character from the label and delays the next blink
	/// by half a second, so the caret does not flash while typing. It also extends the table
	/// order's return-to-table timer when that timer is non-zero.
	/// </summary>
	private void HadInteractionOrNot()
	{
		if (curBox == null) {
			return;
		}

		curBox.lb.text = curBox.lb.text.Replace("|", string.Empty);
		curBox.careting = false;
		curBox.nextCaret = RealTime.time + 0.5f;

        if (go_TableOrder.TimeToBackToTableView != 0) {
            go_TableOrder.ExtendTimeToBackToTableView();
        }

		// The first keystroke into a non-note box clears it once; notes keep their text, so typing
		// continues after it.
		if (!curBox.hadInteraction && curBox.inputType != InputType.Note) {
			curBox.EmptyOut();
			curBox.hadInteraction = true;
		}
	}

	/// <summary>
	/// The checks run in order and later ones override the pad choice. Number validation picks the
	/// numeric pad. A search box picks numeric when the table view is shown and alphabetic when the
	/// menu view is shown. A password box picks numeric in slave mode.
	/// </summary>
	public void OpenKeyBoard()
	{
        if (curBox == null) return;

		// switch to numeric keyboard for number input
		if (curBox.validation == UIInput.Validation.Float ||
            curBox.validation == UIInput.Validation.Integer)
		{
			if (Shop.Initialised)
            {
                // Number boxes get the shop's decimal separator on the comma key, but only once
                // the shop has initialised.
                lbCommaKey.text = commaKey.valueStr = sepeDec;
			}
			
			kbPadAlphabet.SetActive(false);
			kbPadNumeric.SetActive(true);
		}
		else 
		{
			kbPadAlphabet.SetActive(true);
			kbPadNumeric.SetActive(false);
		}
		
		// Notes keep Enter as a newline key and show the Enter icon; other boxes close the
		// keyboard on Enter and show the hide icon.
		if (curBox.inputType == InputType.Note)
		{
			iconKeyEnterA.sprite2D = iconEnter;
			iconKeyEnterN.sprite2D = iconEnter;
		}
		else
		{
			iconKeyEnterA.sprite2D = iconHideKB;
			iconKeyEnterN.sprite2D = iconHideKB;
		}
		
		if (curBox.inputType == InputType.Search)
		{
			if (viewTable.vState == ViewState.Shown)
			{
				kbPadNumeric.SetActive(true);
				kbPadAlphabet.SetActive(false);
			}
			else if (viewMenu.vState == ViewState.Shown)
			{
				kbPadNumeric.SetActive(false);
				kbPadAlphabet.SetActive(true);
			}
			
			lbTopBar.text = Localization.Get("str-TypeToSearch");
		}
		
		if (curBox.inputType == InputType.LoginPass)
            if (Shop.IsSlaveModeReady)
            {
                kbPadAlphabet.SetActive(false);
                kbPadNumeric.SetActive(true);
            }
		
		twKB.Play(true);
		kbMoving = true;

        // The currency/percent column replaces the numeric column only for AppliedFee boxes;
        // UpdateKeyBoard reads colCurrency.activeSelf, so this must come before it.
        bool currencyActive = curBox.inputType == InputType.AppliedFee;
        colCurrency.SetActive(currencyActive);
        colNumeric.SetActive(!currencyActive);
		
		UpdateKeyBoard();
    }
	
	/// <summary>
	/// If MGUI reports the keyboard already hidden, no tween is played, so kbMoving is cleared here
	/// instead of waiting for DoneTween.
	/// </summary>
	public void CloseKeyBoard()
	{
        if (!MGUI.KeyBoardVisible)
        {
            // Keyboard was closed already
            kbMoving = false;
            return;
        }

		SuggestionsReset();
				
		twKB.Play(false);
		kbMoving = true;
	}
	
	public void DoneTween()
	{
		kbMoving = false;
	}
	
	private void ChangeCase()
	{
		for (int i = 0; i < allKeys.Length; i++) {
			allKeys[i].ChangeCase();
		}
	}

	/// <summary>
	/// Switches the box between percent and currency amount, and has it re-parse and redraw its
	/// string under the new mode.
	/// </summary>
	public void SwitchCurrencyPercent(bool value)
	{
		if (curBox == null) return;

        usePercent                                      = value;
		curBox.usePercent							    = usePercent;		
		curBox.StringToDATAthenDISPLAY();
		
		UpdateKeyBoard();
	}
	
	/// <summary>
	/// Steps the global currency index back with wrap-around: with 3 currencies, index 0 goes to 2.
	/// The box then redraws its value in the new currency.
	/// </summary>
	public void SwitchCurrencyLeft()
	{
		if (curBox == null) return;

        if (VALS.CurCurrencyIndex > 0)
			VALS.CurCurrencyIndex--;
		else
			VALS.CurCurrencyIndex = BusinessData<Currency, CurrencyData>.All.Length - 1;			
		curBox.DatatostringDISPLAY();		
		UpdateKeyBoard();
	}
	
	/// <summary>
	/// Forward counterpart with wrap-around: with 3 currencies, index 2 goes to 0.
	/// </summary>
	public void SwitchCurrencyRight()
	{
		if (curBox == null) return;

        if (VALS.CurCurrencyIndex < BusinessData<Currency, CurrencyData>.All.Length - 1)
			VALS.CurCurrencyIndex++;
		else
			VALS.CurCurrencyIndex = 0;
		curBox.DatatostringDISPLAY();		
		UpdateKeyBoard();
	}
	
	/// <summary>
	/// Shows the current currency name when the currency column is active. With no currencies
	/// defined, it forces the percent toggle on and shows a toast. The suggestion row is shown only
	/// for fee, checkout cash and note boxes.
	/// </summary>
	private void UpdateKeyBoard()
	{
		if (curBox == null) return;

		if (colCurrency.activeSelf)
		{
			if(BusinessData<Currency, CurrencyData>.All.Length > 0)
			{
				lbCurCurrency.text = BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex].Name;
			}
			else
			{
				togglePercent.value = true;
				MGUI.Toast(ToastType.Overide, 2f, Localization.Get("Tst-NoCurrency"));
			}
		}
		grSuggestions.SetActive(curBox.inputType == InputType.AppliedFee || curBox.inputType == InputType.CheckOutCash || curBox.inputType == InputType.Note);
	}
	
	/// <summary>
	/// Called after every text change. A search box passes its whole text to both the menu and
	/// table views and gets no suggestions; an empty value clears the suggestion labels.
	/// </summary>
	public void SuggestionsOrSearch()
	{
        if (curBox == null) return;

		if (curBox.inputType == InputType.Search)
		{
			viewMenu.SearchInput(curBox.strVal);
			viewTable.SearchInput(curBox.strVal);
			return;
		}
		if (string.IsNullOrEmpty(curBox.strVal))
		{
			SuggestionsReset();
			return;
		}
		if (curBox.inputType == InputType.Note)
		{
			// Only the last line of a note is searched, so suggestions complete the line being
			// typed; up to three matches fill the labels and the rest are blanked.
			var strarr = curBox.strVal.Split("\n"[0]);
			var notes = Note.Search(strarr[strarr.Length - 1], true);
			
			for (int i = 0; i < 3; i++) {
				if (i < notes.Length) {
					labelSuggs[i].text = notes[i].Text;
				} else {
					labelSuggs[i].text = string.Empty;
				}
			}
		}
		else if (curBox.inputType == InputType.AppliedFee)
		{
			// Percent fees get no amount suggestions.
			if (curBox.usePercent && curBox.inputType == InputType.AppliedFee)
			{
				SuggestionsReset();
				return;
			}

			var currency = BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex];

			// All non-digits, including separators and any minus sign, are stripped before
			// parsing, so the sign is put back when the box must be negative. VND suggestions
			// scale by 1,000, 10,000 and 100,000, others by 10, 100 and 1,000: typing 5 in VND
			// suggests 5,000, 50,000 and 500,000.
			if (currency.Name == "VND" || currency.Name == "VNĐ")
			{
				decimal val = 0;
				decimal.TryParse(System.Text.RegularExpressions.Regex.Replace(curBox.strVal, "([^0-9])", string.Empty), out val);
				if (curBox.mustBeNegative) {
					val = System.Math.Abs(val) * -1;
				}
				labelSuggs[0].text = Price.Create(val*1000, currency);
				labelSuggs[1].text = Price.Create(val*10000, currency);
				labelSuggs[2].text = Price.Create(val*100000, currency);
			} else {
				decimal val = 0;
				decimal.TryParse(System.Text.RegularExpressions.Regex.Replace(curBox.strVal, "([^0-9])", string.Empty), out val);
				if (curBox.mustBeNegative) {
					val = System.Math.Abs(val) * -1;
				}
				labelSuggs[0].text = Price.Create(val*10, currency);
				labelSuggs[1].text = Price.Create(val*100, currency);
				labelSuggs[2].text = Price.Create(val*1000, currency);
			}
		}
		else if (curBox.inputType == InputType.CheckOutCash)
		{
			var currency = BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex];
			// Cash suggestions are computed only for VND. If the value holds no digits, parsing
			// leaves 0 and SuggestCash takes its nothing-typed path.
			if (currency.Name == "VND" || currency.Name == "VNĐ")
			{
				labelSuggs[2].text = labelSuggs[1].text = labelSuggs[0].text = string.Empty;
				float val = 0;
				float.TryParse(System.Text.RegularExpressions.Regex.Replace(curBox.strVal, "([^0-9])", string.Empty), out val);
				
				var arr = SuggestCash((float)goCheckOut.adapter.checkOutPrice.Value, val);
				if (arr.Length >= 1) {
					labelSuggs[0].text = Price.Create((decimal)arr[0], currency);
				}
				if (arr.Length >= 2) {
					labelSuggs[1].text = Price.Create((decimal)arr[1], currency);
				}
				if (arr.Length >= 3) {
					labelSuggs[2].text = Price.Create((decimal)arr[2], currency);
				}
			}
		}
	}
	
	public void SuggestionsChoseA()
	{
		SuggestionsChose(lbSuggestA.text);
	}
	public void SuggestionsChoseB()
	{
		SuggestionsChose(lbSuggestB.text);
	}
	public void SuggestionsChoseC()
	{
		SuggestionsChose(lbSuggestC.text);
	}
	
	/// <summary>
	/// A picked empty label does nothing. In a note, every line but the last is kept and the last
	/// is replaced by the suggestion; fee and cash boxes have their whole value replaced. The box
	/// then converts the new string to its data and redraws.
	/// </summary>
	public void SuggestionsChose(string str)
	{
        if (curBox == null) return;

		if (!string.IsNullOrEmpty(str))
		{
			if (curBox.inputType == InputType.Note)
			{
				var strarr = curBox.strVal.Split("\n"[0]);
				curBox.strVal = string.Empty;
				
				for (int i = 0; i < strarr.Length - 1; i++) {
					curBox.strVal += strarr[i] + "\n";
				}
				curBox.strVal += str;
			}
			else if (curBox.inputType == InputType.AppliedFee ||
						curBox.inputType == InputType.CheckOutCash)
			{
				curBox.strVal = str;
				
				if (curBox.inputType == InputType.CheckOutCash) {
					goCheckOut.layout.DisplayChange(curBox.strVal);
				}
			}
			
			curBox.StringToDATAthenDISPLAY();
		}
	}
	
	private void SuggestionsReset()
	{
		labelSuggs[2].text = labelSuggs[1].text = labelSuggs[0].text = string.Empty;
	}
	
	/// <summary>
	/// Colours the box red when called with true, otherwise restores its colorBG[1] background.
	/// </summary>
	public void SearchIsEmpty(bool isEmpty)
	{
		if (curBox == null) return;

		if (isEmpty)
		{
			curBox.bg.color = Color.red;
		}
		else
		{
			curBox.bg.color = curBox.colorBG[1];
		}
	}
	#endregion
    #region Keyboard Events
	/// <summary>
	/// Feeds physical keyboard events to the same handlers as the on-screen keys and ignores
	/// non-key events. Backspace is detected with Input.GetKeyUp, Enter and Tab from the event's
	/// key code, and other keys by their character.
	/// </summary>
	void OnGUI() {
		if (curBox == null) return;

		curEvent = Event.current;

		if (!curEvent.isKey) {
			curEvent = null;
			return;
		}

		if (Input.GetKeyUp (KeyCode.Backspace)) { 
			KeyInput (KeyType.BackSpace);
		} else if (curEvent.type == EventType.KeyDown && (curEvent.keyCode == KeyCode.Return || curEvent.keyCode == KeyCode.KeypadEnter)) {
			
			// On the shop login screen, Enter in the name or password box submits the login
			// instead of closing the keyboard.
			if ((curBox.inputType == InputType.LoginName || curBox.inputType == InputType.LoginPass) &&
				Shop.DisplayState == ShopDisplayStates.ShopLogin && 
				op.grShopLogin.activeSelf &&	MGUI.UIState != GUIState.ShopLogOut) {
				// Login shop
				op.ShopLogin();
			} else {
				KeyInput (KeyType.Enter);
			}
			
			curEvent = null;
		} else if (curEvent.keyCode == KeyCode.Tab) {
			// Tab to PassBox
			if (curBox.inputType == InputType.LoginName && Shop.DisplayState == ShopDisplayStates.ShopLogin && op.grShopLogin.activeSelf) { 
				shopPassBox.OnClick();
			}
			
			curEvent = null;
		} else {

			// Letters and punctuation are sent as text, digits as numbers and whitespace as Space;
			// other characters are dropped.
			if (char.IsLetter (curEvent.character)) {
				KeyInput (KeyType.Alphabet, curEvent.character.ToString ());
					
			} else if (char.IsNumber (curEvent.character)) {
				KeyInput (KeyType.Numeric, int.Parse (curEvent.character.ToString ()));
					
			} else if (char.IsPunctuation (curEvent.character)) {
				KeyInput (KeyType.Alphabet, curEvent.character.ToString ());
					
			} else if (char.IsWhiteSpace (curEvent.character)) {
				KeyInput (KeyType.Space);
			}

			curEvent = null;
		}

		curEvent = null;
	}

    #endregion

    #region statics

    /// <summary>
    /// Suggests cash amounts at or above the amount due (source), built from the typed digits
    /// (input). The typed digits are first scaled to the magnitude of source: the loop divides
    /// source by 10 until its integer part is at most input, and ratio is the power of ten removed.
    /// For source 47 and input 4, sdiv becomes 4.7 and ratio about 10, so input becomes 40.
    /// </summary>
    public static float[] SuggestCash(float source, float input = 0)
    {
        // Nothing is due, so there are no suggestions.
        if (source <= 0) return new float[0];
        if (input == 0)
        {
            // With nothing typed, it offers the first suggestion for a typed 1, 2 and 5.
            return new float[] { SuggestCash(source, 1)[0], SuggestCash(source, 2)[0], SuggestCash(source, 5)[0] };
        }

        var sdiv = source;
        while (Mathf.Floor(sdiv) > input)
        {
            sdiv /= 10f;
        }

        var ratio = source / sdiv;
        input *= ratio;

        ratio /= 10f;
        sdiv = Mathf.Ceil(source);

        // If the scaled input already covers the amount, that input and its 10 and 100 multiples
        // are offered.
        if (input >= sdiv)
        {
            return new float[] { input, input * 10, input * 100 };
        }

        // Denominations sit one digit below the scaled input, since ratio was divided by 10. Each
        // pass rounds the remaining gap up to a multiple of the denomination to make one
        // suggestion, then fills as much of the gap as fits exactly. Continuing 47 and 40:
        // denomination 5 gives 50 and advances to 45; denomination 2 gives 47, reaches the amount
        // and stops, so the result is 50 and 47.
        float[] deno = new float[] { 5 * ratio, 2 * ratio, 1 * ratio };
        var result = new System.Collections.Generic.List<float>();
        for (int i = 0; i < deno.Length; i++)
        {
            var x = input + Mathf.Ceil((sdiv - input) / deno[i]) * deno[i];
            // Duplicates are skipped, so fewer than three amounts can be returned.
            if (!result.Contains(x)) result.Add(x);
            input += Mathf.Floor((sdiv - input) / deno[i]) * deno[i];
            if (input >= sdiv) break;
        }

        return result.ToArray();
    }

    #endregion
}
