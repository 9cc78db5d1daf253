/*
 * Drives one tappable input box of an on-screen keyboard; tapping it makes it the keyboard's
 * current box and deselects the previous one. The inputType decides how the bound data turns into
 * an edit string while selected and back into data and display text when deselected. That data can
 * be a note, a login name or password, a quantity out of a total, a percent or fixed applied fee,
 * or a cash amount. Plus and Minus step quantities by one and percentages by five within sign
 * limits. Typed text passes a per-character filter set by validation, and LateUpdate blinks a
 * caret while selected.
 */
using System;
using System.Text;
using System.Globalization;
using Coffee.Data;
using Coffee.Business;
using UnityEngine;

public class KBBox : MonoBehaviour {

    public KBInput kbInput;
    public UIInput uiInput;
    public UILabel lb;
    public UISprite bg;
    public UIWidget wg;

    /// <summary>
    /// The sign flags bound the percent steps in Plus and Minus, and mustBeNegative also forces
    /// every parsed decimal negative.
    /// </summary>
    public bool mustBeNegative;
    public bool mustBePositive;

    public InputType inputType;
    public UIInput.Validation validation;

    public string strDefault;
    /// <summary>
    /// Holds the edit text while selected and the display text after deselecting, except for login
    /// passwords, where it keeps the raw text.
    /// </summary>
    public string strVal;
    public string strDisp;
    public AppliedFee valAF;
    public Price price;
    public string valNote;
    public int valQuan;
    /// <summary>
    /// The upper bound for valQuan in Plus, shown after the slash.
    /// </summary>
    int valQuanTotal;

    public bool selected;

    public Color[] colorLB;
    public Color[] colorBG;

    public KBBox counterBox;
    public ExtraEstimation priceOnEditting;

    public bool usePercent;
    public bool hadInteraction;

    public bool careting;
    public float nextCaret;

    void Start() {
        if (string.IsNullOrEmpty(strDefault)) {
            UILocalize localize = this.gameObject.GetComponent<UILocalize>();
            if (localize != null) {
                strDefault = Localization.Get(localize.key);
            }
        }
    }

    void OnEnable() {
        if (string.IsNullOrEmpty(strDefault)) {
            UILocalize localize = this.gameObject.GetComponent<UILocalize>();
            if (localize != null) {
                strDefault = Localization.Get(localize.key);
            }
        }

        // Any UIInput on this object is disabled and destroyed, so text is entered only through
        // kbInput.
        lb.text = strDefault;
        if (uiInput) {
            uiInput.enabled = false;
            Destroy(uiInput);
        }

        if (this.wg != null) {
            wg.leftAnchor.absolute = 120;
            wg.rightAnchor.absolute = -95;
            wg.UpdateAnchors();
        }
    }

    public void OnClick() {
        if (inputType == InputType.Search) {
            ReSet();
            lb.text = string.Empty;
            kbInput.viewMenu.topLabel.text = string.Empty;
        }

        // Deselecting the previous box commits its edit through StringToDATAthenDISPLAY before
        // this box takes over.
        if (kbInput.curBox != null) {
            kbInput.curBox.Selection(false);

            // While the numeric pad is shown, fee boxes get the currency column and all other
            // types the numeric column.
            if (kbInput.kbPadNumeric.activeSelf && inputType == InputType.AppliedFee) {
                kbInput.colCurrency.SetActive(true);
                kbInput.colNumeric.SetActive(false);
            } else if (kbInput.kbPadNumeric.activeSelf && inputType != InputType.AppliedFee) {
                kbInput.colCurrency.SetActive(false);
                kbInput.colNumeric.SetActive(true);
            }

        }

        kbInput.curBox = this;

        if (!MGUI.KeyBoardVisible) {
            kbInput.OpenKeyBoard();
        }
        
        Selection(true);
    }

    public void BindData(AppliedFee gAppliedFee, Price gPrice) {
        valAF = gAppliedFee;
        price = gPrice;
        // The percent or fixed mode is inferred from whether the fee's string form contains a
        // percent sign.
        usePercent = valAF.ToString().Contains("%");
        DatatostringDISPLAY();
    }

    public void BindData(string gNote) {
        valNote = gNote;
        DatatostringDISPLAY();
    }

    public void BindData(int gApplyQuan, int gQuan) {
        valQuan = gApplyQuan;
        valQuanTotal = gQuan;
        DatatostringDISPLAY();
    }

    public void Selection(bool isSelected) {
        selected = isSelected;

        if (selected) {
            lb.color = colorLB[1];
            bg.color = colorBG[1];

            DatatostringEDIT();

        } else if (!selected) {
            lb.color = colorLB[0];
            bg.color = colorBG[0];
            StringToDATAthenDISPLAY();
        }
    }

    public void DatatostringDISPLAY() {
        if (inputType == InputType.Note && valNote != null) {
            strDisp = valNote.Replace("\n", ", ");
            strDisp = valNote.Replace("\n", ",");

        } else if (inputType == InputType.LoginName) {
            // Login names lose their line breaks. Passwords show one asterisk per character and
            // keep strVal raw, because of the check below.
            strDisp = strVal.Replace("\n", string.Empty);

        } else if (inputType == InputType.LoginPass) {
            strDisp = string.Empty;
            for (int i = 0; i < strVal.Length; i++) {
                strDisp += "*";

            }
        } else if (inputType == InputType.QuanOnTotal) {
            strDisp = valQuan + " / " + valQuanTotal;

        } else if (inputType == InputType.AppliedFee) {
            if (valAF != null && price != null) {
                if (usePercent) {
                    strDisp = (string)valAF;
                } else {
                    // The fee is turned into a fixed Price against the bound price, then combined
                    // through ^ with the current currency data, or null when the index is beyond
                    // the currency list.
                    strDisp = ((Price)valAF.ToFixed(price) ^ (CurrencyData)(BusinessData<Currency, CurrencyData>.All.Length > VALS.CurCurrencyIndex ? BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex] : null)).ToString(true);
                }
            }

        } else if (inputType == InputType.CheckOutCash) {
            // This parses strVal with the invariant culture, so it relies on
            // StringToDATAthenDISPLAY having already turned separators into "." and empty input
            // into "0".
            decimal d = decimal.Parse(strVal, CultureInfo.InvariantCulture);
            Price p = Price.Create(d, BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex]);
            strDisp = p.ToString();
        }

        // Display text also becomes strVal, so the next edit starts from the formatted form.
        if (inputType != InputType.LoginPass) {
            strVal = strDisp;
        }

        lb.text = strDisp;
    }

    void DatatostringEDIT() {
        if (inputType == InputType.Note && valNote != null) {
            strVal = valNote.Replace(", ", "\n");
            strVal = valNote.Replace(",", "\n");
            lb.text = strVal;

        } else if (inputType == InputType.AppliedFee) {
            if (valAF != null && price != null) {
                if (usePercent) {
                    strVal = (string)valAF.ToPercentage(price);
                } else {
                    strVal = (string)((Price)valAF.ToFixed(price) ^ (CurrencyData)(BusinessData<Currency, CurrencyData>.All.Length > VALS.CurCurrencyIndex ? BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex] : null));
                }
            }
            strVal = ValidateString(strVal);
            // The label shows the suffix "%" or the current currency's name, unlike strVal.
            lb.text = usePercent ? strVal + "%" : strVal + BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex].Name;
 
        } else if (inputType == InputType.LoginPass) {
            strDisp = string.Empty;
            for (int i = 0; i < strVal.Length; i++) {
                strDisp += "*";
            }
            lb.text = strDisp;
             
        }
    }

    public void StringToDATAthenDISPLAY() {

        if (inputType == InputType.Note) {
            valNote = strVal;

        } else if (inputType == InputType.AppliedFee) {

            decimal d = StringToDecimal(strVal);

            if (usePercent) {
                valAF = AppliedFee.Create(d);
            } else {
                valAF = AppliedFee.Create(Price.Create(d, BusinessData<Currency, CurrencyData>.All.Length > VALS.CurCurrencyIndex? BusinessData<Currency, CurrencyData>.All[VALS.CurCurrencyIndex] : null));
            }

            if (priceOnEditting != null) {
                // The fee is passed by ref with the paired box's fee, so the estimation can
                // replace valAF before it is displayed.
                priceOnEditting.GetCheckoutPrice(ref valAF, counterBox.valAF);
            }

        } else if (inputType == InputType.CheckOutCash) {
            // For example, with "." as the group separator and "," as the decimal one, "1.234,5"
            // becomes "1234.5".
            strVal = strVal.Replace(kbInput.sepeGr, string.Empty);
            strVal = strVal.Replace(kbInput.sepeDec, ".");
            strVal = ValidateString(strVal);

            if (string.IsNullOrEmpty(strVal)) {
                strVal = "0";
            }
        }

        DatatostringDISPLAY();
    }

    public void Plus() {
        if (inputType == InputType.QuanOnTotal) {
            if (valQuan < valQuanTotal) {
                valQuan++;
            }

            DatatostringDISPLAY();

        } else if (inputType == InputType.AppliedFee && usePercent) {

            decimal tmpDecimal = StringToDecimal(strVal);

            // The warning fires when the stored fee is above -5%. With mustBeNegative the value
            // moves toward zero, e.g. -20 becomes -15, and stops changing once it passes -5.
            if (mustBeNegative && (valAF.PercentageValue > -5)) {
                MGUI.Toast(ToastType.Overide, 1f, Localization.Get("str-DiscZero"));
            }
            if (mustBeNegative && tmpDecimal <= -5) {
                tmpDecimal += 5;
            }

            // Positive values rise by 5 up to a most of 100, e.g. 95 becomes 100, after which the
            // condition fails.
            if (mustBePositive && tmpDecimal <= 95) {
                tmpDecimal += 5;
            }

            strVal = tmpDecimal.ToString();
            StringToDATAthenDISPLAY();
        }
    }

    public void Minus() {
        if (inputType == InputType.QuanOnTotal) {
            // The quantity never drops below 1 by this button, though ReSet sets it to 0.
            if (valQuan > 1) {
                valQuan--;
            }

            DatatostringDISPLAY();

        } else if (inputType == InputType.AppliedFee && usePercent) {

            decimal tmpDecimal = StringToDecimal(strVal);

            if (!mustBeNegative && tmpDecimal < 5) {
                MGUI.Toast(ToastType.Overide, 1f, Localization.Get("str-FeeZero"));
            }
            // Negative values fall by 5 down to -100, e.g. -95 becomes -100.
            if (mustBeNegative && tmpDecimal >= -95) {
                tmpDecimal -= 5;
            }

            // Positive values fall by 5 while at least 5, so 5 becomes 0 and 3 stays 3.
            if (mustBePositive && tmpDecimal >= 5) {
                tmpDecimal -= 5;
            }

            strVal = tmpDecimal.ToString();
            StringToDATAthenDISPLAY();
        }
    }

    public void ReSet() {
        valAF = null;
        valNote = string.Empty;
        valQuan = 0;
        valQuanTotal = 0;
        strDisp = strVal = string.Empty;

        lb.text = strDefault;

        hadInteraction = false;
    }

    public void EmptyOut() {
        lb.text = strDisp = strVal = string.Empty;
    }

    private decimal StringToDecimal(string stringIn) {
         
        stringIn = stringIn.Replace(kbInput.sepeGr, string.Empty);
        stringIn = stringIn.Replace(kbInput.sepeDec, ".");
        stringIn = ValidateString(stringIn);

        if (string.IsNullOrEmpty(stringIn)) {
            stringIn = "0";
        }

        decimal d = 0;
        // A failed parse leaves d at 0, so unparsable text counts as zero.
        decimal.TryParse(stringIn, NumberStyles.Number, CultureInfo.InvariantCulture, out d);

        // With mustBeNegative, 15 and -15 both give -15.
        if (mustBeNegative) {
            d = -Math.Abs(d);
        }

        return d;
    }

    #region Text Length Manager

    private string ValidateString(string str) {

        if (string.IsNullOrEmpty(str)) {
            return string.Empty;
        }

        StringBuilder stringBuilder = new StringBuilder(str.Length);

        for (int i = 0; i < str.Length; i++) {
            char result = str[i];
            // Each character is checked against the text kept so far, and a '\0' result drops it.
            result = ValidateChar(stringBuilder.ToString(), stringBuilder.Length, result);
            if (result != '\0') {
                stringBuilder.Append(result);
            }
        }

        str = stringBuilder.ToString();

        // A lone zero is emptied for numeric validation, so the box shows blank rather than 0;
        // StringToDecimal turns the blank back into 0.
        if (str == "0" || str == "-0") {
            if (validation == UIInput.Validation.Float || validation == UIInput.Validation.Integer) {
                str = string.Empty;
            }
        }

        return str;
    }

    private char ValidateChar(string text, int pos, char ch) {
        if (validation == UIInput.Validation.None || validation == UIInput.Validation.Alphanumeric) {
            return ch;
        }
        if (validation == UIInput.Validation.Integer) {
            if (ch >= '0' && ch <= '9') { return ch; }

            if (ch == '-' && pos == 0 && !text.Contains("-")) { return ch; }

            return ch;

        } else if (validation == UIInput.Validation.Float) {
            if (ch >= '0' && ch <= '9') { return ch; }

            if (ch == '-' && pos == 0 && !text.Contains("-")) { return ch; }

            // Only the first decimal point is kept, and a first comma is turned into a point; for
            // example, "1,5" becomes "1.5".
            if (ch == '.' && !text.Contains(".")) { return ch; }

            if (ch == ',' && !text.Contains(",")) { return '.'; }
        }
        return '\0';
    }

    #endregion
   
    void LateUpdate() {
        if (selected) {
            if (RealTime.time > nextCaret) {
                careting = !careting;

                // The two caret forms alternate every half second; removing the other form before
                // appending keeps only one caret on the label.
                string op1 = careting ? "|" : "[00]|[ff]";
                string op2 = careting ? "[00]|[ff]" : "|";

                string t = lb.text.Replace(op2, string.Empty);

                lb.text = t + op1;

                nextCaret = RealTime.time + 0.5f;
            }
        }
    }

}
