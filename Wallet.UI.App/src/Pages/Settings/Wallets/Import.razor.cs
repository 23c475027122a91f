/*
 * Runs a four-screen flow that imports an existing XRPL wallet. The first screen picks the secret
 * type; the others take either eight six-digit secret-number rows, a family seed, or 12, 16 or 24
 * mnemonic words. The current screen is held in _step and the picked type in _type. The entry
 * handlers write into _values, _familySeed and the _fieldFlags bitmask, and ValidateData turns
 * that state into _isValid, which enables or disables the footer's Next button. On Next from an
 * entry screen, _xrplService derives the wallet, and the result is packed into an
 * AddWalletCommand, stored in session storage and handed to the wallet wizard page.
 */
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Domain.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Microsoft.AspNetCore.Components.Web;
using Wallet.Ex.XRPL.Extensions;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Pages;

namespace Wallet.UI.App.Pages.Settings.Wallets
{
    /// <summary>
    /// Authorize requires an authenticated user before the route renders; the layout is the one
    /// with a fixed footer.
    /// </summary>
    [Layout(typeof(LayoutWithFixedFooter))]
    [Authorize]
    [Route("/settings/wallets/import")]
    public class Import : PageBase<object>
    {
        /// <summary>
        /// Which screen is shown: Root is the secret-type picker, the other three are entry
        /// screens, and Back from any of them returns to Root.
        /// </summary>
        private enum ImportTypes
        {
            Root,
            SecretNumber,
            FamilySeed,
            Mnemonic
        }
        
        /// <summary>
        /// Radio values of the picker; OnChange copies the checked one into _type, and OnNextClick
        /// compares _type against these to choose the entry screen.
        /// </summary>
        public readonly string TypeSecretNumber = "secret-number";
        public readonly string TypeFamilySeed = "family-seed";
        public readonly string TypeMnemonic = "mnemonic";
        
        /// <summary>
        /// Bitmask of entry rows: bit i is set while row i holds an accepted value, and the
        /// secret-number screen is ready only when all eight bits are set, i.e. 255.
        /// </summary>
        private int _fieldFlags = 0;
        /// <summary>
        /// Holds the secret-number rows (8 slots) or the mnemonic words (12, 16 or 24 slots);
        /// Array.Resize changes its length, keeping the entries that still fit and padding new
        /// slots with null.
        /// </summary>
        private string[] _values = new string[8];
        private string _familySeed;
        
        private bool _useMnemonicPassphrase = false;
        private string _mnemonicPassphrase;
        private bool _useDerivationPath = false;
        private string _derivationPath;
        
        private ImportTypes _step = ImportTypes.Root;
        private string _type;
        
        /// <summary>
        /// Drives the Next button's disabled attribute; ValidateData recomputes it, and
        /// FamilySeedValueChanged and OnBackClick also set it directly.
        /// </summary>
        private bool _isValid;

        
        /// <summary>
        /// Receives the AddWalletCommand before the page navigates to the wizard.
        /// </summary>
        [Inject] private ISessionStorageService _sessionStorageService { get; set; }
        
        /// <summary>
        /// Derives the address, key value, algorithm and derivation path from the entered secret.
        /// </summary>
        [Inject] private IXrplClientService _xrplService { get; set; }

        /// <summary>
        /// Starts with secret number as the type, matching the radio that renders checked, and runs
        /// ValidateData, which on Root yields true so Next starts enabled.
        /// </summary>
        protected override async ValueTask OnPageInitializedAsync()
        {
            _type = TypeSecretNumber;
            
            ValidateData();
        }
        
        /// <summary>
        /// Called by each picker radio's onchange; the value is that radio's value attribute, one
        /// of the three Type strings.
        /// </summary>
        private void OnChange(ChangeEventArgs args)
        {
            _type = args.Value.ToString();
        }
        
        /// <summary>
        /// Called by a CodeInput once its row is complete; stores the row at its slot, where the
        /// Next handler later joins it.
        /// </summary>
        private async Task CodeInputValueComplete(int index, string value)
        {
            _values[index] = value;
        }

        /// <summary>
        /// Validation callback for secret-number row index: checks the row with CheckXummSum, keeps
        /// that row's bit in _fieldFlags in step with the result, refreshes _isValid, and hands the
        /// result back to the CodeInput.
        /// </summary>
        private bool CodeInputValidation(int index, string value)
        {
            var isValid = index.CheckXummSum(value);
            
            // Row 0 maps to bit 1, row 3 to 8, row 7 to 128.
            var flag = (int)Math.Pow(2, index);
            
            // The flag is added or subtracted only when the bit's state differs from the result,
            // so repeated checks of one row cannot double-count. With rows 0 to 2 valid (7), a
            // valid row 3 gives 15, and checking it again leaves 15.
            if ((_fieldFlags & flag) > 0 && !isValid)
            {
                _fieldFlags -= flag;
            }
            else if ((_fieldFlags & flag) == 0)
            {
                if (isValid)
                {
                    _fieldFlags += flag;
                }
            }
            
            // Once all eight rows pass, _fieldFlags is 255 and this turns Next on.
            ValidateData();

            return isValid;
        }
        
        /// <summary>
        /// Stores the seed and sets _isValid by the same non-blank rule that ValidateData uses for
        /// this screen.
        /// </summary>
        private async Task FamilySeedValueChanged(string value)
        {
            _familySeed = value;
            _isValid = !string.IsNullOrWhiteSpace(value);
        }
        
        /// <summary>
        /// Stores word index and sets that word's bit. isValid is fixed at true here, so the bit is
        /// only ever added, and readiness on this screen in ValidateData does not read the bits.
        /// </summary>
        private async Task MnemonicValueChanged(int index, string value)
        {
            _values[index] = value;
            
            var flag = (int)Math.Pow(2, index);
            
            var isValid = true;
            
            if ((_fieldFlags & flag) > 0 && !isValid)
            {
                _fieldFlags -= flag;
            }
            else if ((_fieldFlags & flag) == 0)
            {
                if (isValid)
                {
                    _fieldFlags += flag;
                }
            }
            
            ValidateData();
        }
        
        /// <summary>
        /// Shared by the header and footer Back buttons. From the picker it leaves the page; from
        /// any entry screen it returns to the picker, keeping _values and _familySeed as they are.
        /// </summary>
        private async Task OnBackClick()
        {
            if (_step == ImportTypes.Root)
            {
                appNavigation.Back();
            }
            else if (_step == ImportTypes.SecretNumber || _step == ImportTypes.FamilySeed || _step == ImportTypes.Mnemonic)
            {
                _step = ImportTypes.Root;
                // The picker is drawn afresh with Secret number checked, so the choice is that
                // again.
                _type = TypeSecretNumber;
                // Next is enabled on the picker, as ValidateData would also give for Root.
                _isValid = true;
            }
            else if (_type == TypeSecretNumber)
            {
                _step = ImportTypes.SecretNumber;
            }
            else if (_type == TypeFamilySeed)
            {
                _step = ImportTypes.FamilySeed;
            }
            else if (_type == TypeMnemonic)
            {
                _step = ImportTypes.Mnemonic;
            }
        }
        
        /// <summary>
        /// On the picker, opens the entry screen for _type; on an entry screen, derives the wallet
        /// and moves on to the wizard.
        /// </summary>
        private async Task OnNextClick()
        {
            if (_step == ImportTypes.Root)
            {
                if (_type == TypeSecretNumber)
                {
                    // The rows start empty: a mnemonic step visited before leaves 12 or more slots
                    // and its words' bits in _fieldFlags.
                    Array.Resize(ref _values, 8);
                    _fieldFlags = 0;
                    _step = ImportTypes.SecretNumber;
                }
                else if (_type == TypeFamilySeed)
                {
                    _step = ImportTypes.FamilySeed;
                }
                else if (_type == TypeMnemonic)
                {
                    // The resize keeps up to 12 entries already in _values and fills the rest with
                    // null.
                    Array.Resize(ref _values, 12);
                    _step = ImportTypes.Mnemonic;                }
                
                // Recomputes _isValid for the new screen: false for secret number, since the mask
                // was just cleared; true for mnemonic; and for family seed, whether a non-blank
                // seed is already held.
                ValidateData();
                
            }
            else if (_step == ImportTypes.FamilySeed)
            {
                // Any exception from deriving, storing or navigating lands in the catch, which
                // shows a generic error and leaves the screen unchanged.
                try
                {
                    var res = await _xrplService.WalletFromSeed(_familySeed);
                        var cmd = new AddWalletCommand
                        {
                            ClassicAddress = res.ClassicAddress,
                            KeyValue = res.Seed,
                            KeyType = AccountKeyType.Family,
                            Algorithm = res.Algorithm,
                            DerivationPath = res.DerivationPath
                        };
                    
                        // Awaited, so the command is in session storage before navigation starts;
                        // it is also passed to GoTo.
                        await _sessionStorageService.SetAsync(SessionStorageKeys.AddNewWallet, cmd);
                    
                        // Seed-based imports pass showAlghoritm=true; the mnemonic branch passes
                        // false.
                        appNavigation.GoTo("settings/wallets/wizard?showAlghoritm=true", cmd);
                }
                catch (Exception e)
                {
                    snackbarService.AddMessage(ZenriTro.Application.Services.Snackbar.SnackMessageType.Error, "Error", "Something went wrong");
                }
            }
            else if (_step == ImportTypes.SecretNumber)
            {
                try
                {
                    // Joins the eight rows with single spaces, so eight six-digit rows give a
                    // 55-character string of 48 digits and 7 spaces.
                    var secret = string.Join(" ", _values);
                    var res = await _xrplService.WalletFromXumm(secret);
                    // Secret numbers are stored as the derived seed with KeyType Family, the same
                    // as a typed family seed.
                    var cmd = new AddWalletCommand
                    {
                        ClassicAddress = res.ClassicAddress,
                        KeyValue = res.Seed,
                        KeyType = AccountKeyType.Family,
                        Algorithm = res.Algorithm,
                        DerivationPath = res.DerivationPath
                    };
                    await _sessionStorageService.SetAsync(SessionStorageKeys.AddNewWallet, cmd);
                    appNavigation.GoTo("settings/wallets/wizard?showAlghoritm=true", cmd);
                }
                catch (Exception e)
                {
                    snackbarService.AddMessage(ZenriTro.Application.Services.Snackbar.SnackMessageType.Error, "Error", "Something went wrong");
                }
            }
            else if (_step == ImportTypes.Mnemonic)
            {
                try
                {
                    // string.Join writes null slots as empty text, so unfilled trailing slots
                    // become trailing spaces, which Trim removes.
                    var secret = string.Join(" ", _values).Trim();
                    // _derivationPath is passed only while the switch is on; null gives the default
                    // path.
                    var res = await _xrplService
                        .WalletFromMnemonic(secret.Trim(), _useDerivationPath ? _derivationPath : null);
                    // Here the mnemonic itself is stored as the key value, with KeyType Mnemonic.
                    var cmd = new AddWalletCommand
                    {
                        ClassicAddress = res.ClassicAddress,
                        KeyValue = res.Mnemonic,
                        KeyType = AccountKeyType.Mnemonic,
                        Algorithm = res.Algorithm,
                        DerivationPath = res.DerivationPath
                    };
                    await _sessionStorageService.SetAsync(SessionStorageKeys.AddNewWallet, cmd);
                    appNavigation.GoTo("settings/wallets/wizard?showAlghoritm=false", cmd);
                }
                catch (Exception e)
                {
                    snackbarService.AddMessage(ZenriTro.Application.Services.Snackbar.SnackMessageType.Error, "Error", "Something went wrong");
                }
            }
        }
        
        /// <summary>
        /// Sets _isValid for the current step and returns it. Root and Mnemonic are always ready,
        /// Family seed needs a non-blank seed, and Secret number needs all eight row bits.
        /// </summary>
        private bool ValidateData()
        {
            _isValid = _step == ImportTypes.Root;
            
            if (_step == ImportTypes.SecretNumber)
            {
                // 2 multiplied eight times is 256, and minus 1 gives 255, with bits 0 to 7 set,
                // one per row.
                _isValid = _fieldFlags == 2 * 2 * 2 * 2 * 2 * 2 * 2 * 2 - 1;
            }
            else if (_step == ImportTypes.Mnemonic)
            {
                _isValid = true;
            }
            else if (_step == ImportTypes.FamilySeed)
                _isValid = !string.IsNullOrWhiteSpace(_familySeed);

            return _isValid;
        }

        /// <summary>
        /// Each integer passed to the builder is a sequence number that Blazor's diff uses to match
        /// nodes across renders, so each stays fixed at its place in the code. The loops reuse the
        /// same numbers on every pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
            builder.AddComponentParameter(1, "Title", "Add new wallet");
            builder.AddComponentParameter(2, "Header", "Add new wallet");
            builder.AddComponentParameter(3, "ShowBackButton", true);
            // Same handler as the footer's Back button.
            builder.AddComponentParameter(4, "OnBackButtonClick", EventCallback.Factory.Create(this, new Func<Task>(OnBackClick)));
            builder.CloseComponent();

            if (_step == ImportTypes.Root)
            {
                // Three radio inputs share the name "type", so checking one unchecks the others.
                // Each sits in a label whose for matches its id, so clicking the card selects it.
                builder.AddMarkupContent(5, "<div class=\"text-center pb-16 sticky-top\"><h1 class=\"font-18\">Secret type</h1>\r\n        <h2 class=\"font-14\">Please select your account secret type</h2></div>");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "flex-column-12");

                builder.OpenElement(8, "label");
                builder.AddAttribute(9, "class", "box flex-12 align-items-center p-round-12");
                builder.AddAttribute(10, "for", "secret-number");
                builder.AddMarkupContent(11, "<div class=\"flex-grow-1 overflow-hidden flex-column-2\"><h3 class=\"p-0 m-0\">Secret number</h3>\r\n                <span class=\"text-secondary font-12\">Preffered account type, 8 rows of 6 digits</span></div>\r\n            ");
                builder.OpenElement(12, "input");
                builder.AddAttribute(13, "type", "radio");
                builder.AddAttribute(14, "id", "secret-number");
                builder.AddAttribute(15, "name", "type");
                builder.AddAttribute(16, "class", "check");
                builder.AddAttribute(17, "value", TypeSecretNumber);
                builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, new Action<ChangeEventArgs>(OnChange)));
                // A name-only attribute renders as checked, so this radio is selected whenever the
                // picker is drawn; OnPageInitializedAsync and OnBackClick set _type to match.
                builder.AddAttribute(19, "checked");
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(20, "\r\n        ");
                builder.OpenElement(21, "label");
                builder.AddAttribute(22, "class", "box flex-12 align-items-center p-round-12");
                builder.AddAttribute(23, "for", "family-seed");
                builder.AddMarkupContent(24, "<div class=\"flex-grow-1 overflow-hidden flex-column-2\"><h3 class=\"p-0 m-0\">Family seed</h3>\r\n                <span class=\"text-secondary font-12\">Looks like serUUEBB7899</span></div>\r\n            ");
                builder.OpenElement(25, "input");
                builder.AddAttribute(26, "type", "radio");
                builder.AddAttribute(27, "id", "family-seed");
                builder.AddAttribute(28, "name", "type");
                builder.AddAttribute(29, "class", "check");
                builder.AddAttribute(30, "value", TypeFamilySeed);
                builder.AddAttribute(31, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, new Action<ChangeEventArgs>(OnChange)));
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(32, "\r\n        ");
                builder.OpenElement(33, "label");
                builder.AddAttribute(34, "class", "box flex-12 align-items-center p-round-12");
                builder.AddAttribute(35, "for", "mnemonic");
                builder.AddMarkupContent(36, "<div class=\"flex-grow-1 overflow-hidden flex-column-2\"><h3 class=\"p-0 m-0\">Mnemonic</h3>\r\n                <span class=\"text-secondary font-12\">Based on 12, 16 or 24 words</span></div>\r\n            ");
                builder.OpenElement(37, "input");
                builder.AddAttribute(38, "type", "radio");
                builder.AddAttribute(39, "id", "mnemonic");
                builder.AddAttribute(40, "name", "type");
                builder.AddAttribute(41, "class", "check");
                builder.AddAttribute(42, "value", TypeMnemonic);
                builder.AddAttribute(43, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, new Action<ChangeEventArgs>(OnChange)));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            else if (_step == ImportTypes.SecretNumber)
            {
                builder.AddMarkupContent(44, "<div class=\"text-center pb-16 sticky-top\"><h1 class=\"font-18\">Secret numbers</h1>\r\n        <h2 class=\"font-14\">Please enter your secret numbers</h2></div>\r\n    ");
                builder.OpenElement(45, "div");
                // One six-digit code input per slot in _values. On this step the array length is 8,
                // as entering it sets.
                for (var i = 0; i < _values.Length; i++)
                {
                    // Copies i so each row's callbacks capture their own index; the for variable
                    // is shared across iterations and would read 8 once the loop ends.
                    var index = i;
                    builder.OpenComponent<Wallet.UI.Components.CodeInput.CodeInput>(46);
                    builder.AddComponentParameter(47, "Length", 6);
                    builder.AddComponentParameter(48, "Index", index);
                    builder.AddComponentParameter(49, "ValueComplete", EventCallback.Factory.Create<string>(this, new Func<string, Task>(value => CodeInputValueComplete(index, value))));
                    // The CodeInput calls this to check its value, and the result sets or clears
                    // the row's bit in _fieldFlags.
                    builder.AddComponentParameter(50, "Validation", new Func<string, bool>(value => CodeInputValidation(index, value)));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            else if (_step == ImportTypes.FamilySeed)
            {
                builder.AddMarkupContent(51, "<div class=\"text-center pb-16 sticky-top\"><h1 class=\"font-18\">Seed</h1>\r\n        <h2 class=\"font-14\">Please enter your account seed</h2></div>\r\n    ");
                builder.OpenComponent<Wallet.UI.Components.TextBox.TextBox>(52);
                builder.AddComponentParameter(53, "Placeholder", "sXXX1234XXXX");
                builder.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<string>(this, new Func<string, Task>(FamilySeedValueChanged)));
                builder.CloseComponent();
            }
            else if (_step == ImportTypes.Mnemonic)
            {
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "flex-column-16");
                builder.AddMarkupContent(57, "<div class=\"text-center\"><h1 class=\"font-18\">Mnenonic</h1>\r\n            <h2 class=\"font-14\">Please enter your Mnemonic</h2></div>\r\n        ");

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "flex-16 justify-content-center");

                builder.OpenElement(60, "button");
                builder.AddAttribute(61, "class", "btn btn-ex btn-success");
                // Each count button is disabled while _values already has that length. A click
                // resizes the array, and the re-render shows that many word boxes; words past a
                // smaller length are dropped.
                builder.AddAttribute(62, "disabled", _values.Length == 12);
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(e => Array.Resize(ref _values, 12))));
                builder.AddContent(64, "12");
                builder.CloseElement();

                builder.AddMarkupContent(65, "\r\n            ");
                builder.OpenElement(66, "button");
                builder.AddAttribute(67, "class", "btn btn-ex btn-success");
                builder.AddAttribute(68, "disabled", _values.Length == 16);
                builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(e => Array.Resize(ref _values, 16))));
                builder.AddContent(70, "16");
                builder.CloseElement();

                builder.AddMarkupContent(71, "\r\n            ");
                builder.OpenElement(72, "button");
                builder.AddAttribute(73, "class", "btn btn-ex btn-success");
                builder.AddAttribute(74, "disabled", _values.Length == 24);
                builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(e => Array.Resize(ref _values, 24))));
                builder.AddContent(76, "24");
                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(77, "\r\n        ");
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "flex-column-12");
                for (var i = 0; i < _values.Length; i++)
                {
                    // Own copy of i per box, as in the secret-number loop; the addon shows the
                    // 1-based number, so index 0 reads #1.
                    var index = i;
                    builder.OpenComponent<Wallet.UI.Components.TextBox.TextBox>(80);
                    // The stored word is passed back in, so typed words stay in their boxes when a
                    // count change redraws the list.
                    builder.AddComponentParameter(81, "Value", _values[index]);
                    builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, new Func<string, Task>(value => MnemonicValueChanged(index, value))));
                    builder.AddComponentParameter(83, "ShowStartAddon", true);
                    builder.AddComponentParameter(84, "StartAddon", (RenderFragment)(addon =>
                    {
                        addon.OpenElement(85, "span");
                        addon.AddAttribute(86, "class", "font-16 text-secondary");
                        addon.AddContent(87, "#");
                        addon.AddContent(88, index + 1);
                        addon.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.AddMarkupContent(89, "\r\n        ");
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "flex-column-8 pt-16");

                builder.OpenComponent<Wallet.UI.Components.Switcher.Switcher>(92);
                builder.AddComponentParameter(93, "Label", "Alternative derivation path");
                builder.AddComponentParameter(94, "Value", _useDerivationPath);
                // Only this switch sets _useDerivationPath, and OnNextClick reads it to decide
                // whether _derivationPath is sent.
                builder.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => _useDerivationPath = value)));
                builder.CloseComponent();

                builder.AddMarkupContent(96, "\r\n            ");
                builder.OpenComponent<Wallet.UI.Components.TextBox.TextBox>(97);
                builder.AddComponentParameter(98, "Placeholder", "Mnemonic passphrase");
                // The passphrase box shows only while the switch is on. Its start addon displays
                // the m/44’/144’/ prefix, which the typed rest of the path is joined to.
                builder.AddComponentParameter(99, "Visible", _useDerivationPath);
                builder.AddComponentParameter(100, "ShowStartAddon", true);
                builder.AddComponentParameter(101, "StartAddon", (RenderFragment)(addon =>
                {
                    addon.AddMarkupContent(102, "m/44’/144’/");
                }));
                // Stores the full path, so typing 0'/0/1 gives m/44'/144'/0'/0/1. The value is
                // kept if the switch is turned off, but is then not sent.
                builder.AddComponentParameter(123, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => _derivationPath = "m/44'/144'/" + value)));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Sends the footer to the section named footer, where a SectionOutlet of that name
            // renders it, instead of drawing it inline with the page.
            builder.OpenComponent<SectionContent>(103);
            builder.AddComponentParameter(104, "SectionName", "footer");
            builder.AddComponentParameter(105, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(106, "div");
                footer.AddAttribute(107, "class", "d-flex p-round-16 btn-block");

                footer.OpenElement(108, "div");
                footer.AddAttribute(109, "class", "w-50");
                footer.OpenElement(110, "button");
                footer.AddAttribute(111, "class", "btn btn-dark btn-ex w-100 font-16");
                // Same handler as the header's back button.
                footer.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnBackClick)));
                footer.AddContent(113, "Back");
                footer.CloseElement();
                footer.CloseElement();

                footer.AddMarkupContent(114, "\r\n        ");
                footer.OpenElement(115, "div");
                footer.AddAttribute(116, "class", "w-50");
                footer.OpenElement(117, "button");
                footer.AddAttribute(118, "class", "btn btn-success btn-ex w-100 font-16");
                footer.AddAttribute(119, "style", "font-weight: bold;");
                footer.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnNextClick)));
                // Next is disabled while _isValid is false; each handler that changes _isValid
                // finishes before the re-render that reads it.
                footer.AddAttribute(121, "disabled", !_isValid);
                footer.AddContent(122, "Next");
                footer.CloseElement();
                footer.CloseElement();

                footer.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
