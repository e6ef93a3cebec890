/*
 * Builds a modal login dialog for one remote URI and turns what the user typed into a Credential,
 * paired with their choice about saving it. ShowPrompt creates the dialog, shows it over
 * APEnvironment.FrameForm and reads the text boxes only after OK. The constructor wires both text
 * boxes to ValidateParameters, which sets the error label and decides whether the OK button is
 * enabled.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI;

namespace PELTELOR.ElreVia.GitIntegrationWin.UI
{
    /// <summary>Asks the user for the login to a remote repository and whether to save it.</summary>
    public class CredentialPrompt : ParametersDialog
    {
        private readonly TextBox m_userTextBox;
        private readonly TextBox m_passwordTextBox;
        private readonly CheckBox m_saveCheckBox;
        private readonly Label m_errorLabel;

        private CredentialPrompt(string sUri, string sUsername)
        {
            // The formatted header serves both as the window title and as the text of the first
            // row's label.
            Text = string.Format(CredentialStrings.UI_CredentialPrompt_Header, sUri);
            AddRow(null, new Label { Text = Text, AutoSize = true });
            m_userTextBox = AddRow(CredentialStrings.UI_CredentialPrompt_User, new TextBox { Text = sUsername ?? string.Empty });
            m_passwordTextBox = AddRow(CredentialStrings.UI_CredentialPrompt_Password, new TextBox { UseSystemPasswordChar = true });
            m_saveCheckBox = AddRow(null, new CheckBox { Text = CredentialStrings.UI_CredentialPrompt_SaveCreds, AutoSize = true });
            m_errorLabel = AddRow(null, new Label { AutoSize = true, ForeColor = System.Drawing.Color.Red });
            ((Button)AcceptButton).Text = CredentialStrings.UI_CredentialPrompt_Login;
            ((Button)CancelButton).Text = CredentialStrings.UI_CredentialPrompt_Cancel;
            // Every edit in either box re-validates, so OK stays disabled until both fields are
            // non-empty.
            m_userTextBox.TextChanged += (sender, e) => EnableOkButton(ValidateParameters());
            m_passwordTextBox.TextChanged += (sender, e) => EnableOkButton(ValidateParameters());
            // The initial check runs before any edit: with a prefilled user name but no password,
            // the dialog opens showing the password error and a disabled OK button.
            EnableOkButton(ValidateParameters());
        }

        /// <summary>The login given for the URI and whether to save it; null when cancelled.</summary>
        public static Tuple<Credential, bool> ShowPrompt(string uri, string usernameFromUri = null)
        {
            using (var prompt = new CredentialPrompt(uri, usernameFromUri))
            {
                // Any result other than OK, including closing the window, yields null, and no
                // credential is built.
                if (prompt.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
                {
                    return null;
                }
                // The values are read inside the using block, before the dialog is disposed.
                var credential = new Credential(CredType.Generic, uri, prompt.m_userTextBox.Text, prompt.m_passwordTextBox.Text, string.Empty);
                return Tuple.Create(credential, prompt.m_saveCheckBox.Checked);
            }
        }

        private bool ValidateParameters()
        {
            // The user name is checked first, so when both are empty only the user error shows; an
            // empty message means the input is valid.
            m_errorLabel.Text = string.IsNullOrEmpty(m_userTextBox.Text) ? CredentialStrings.UI_CredentialPrompt_Error_User
                : string.IsNullOrEmpty(m_passwordTextBox.Text) ? CredentialStrings.UI_CredentialPrompt_Error_Password
                : string.Empty;
            return m_errorLabel.Text.Length == 0;
        }
    }
}
