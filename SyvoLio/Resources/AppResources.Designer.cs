namespace SyvoLio.Resources {
    using System;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyvoLio.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Pending {
            get {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        internal static string Build {
            get {
                return ResourceManager.GetString("Build", resourceCulture);
            }
        }

        
        internal static string CardStatus {
            get {
                return ResourceManager.GetString("CardStatus", resourceCulture);
            }
        }
        
        internal static string CardStatusactive {
            get {
                return ResourceManager.GetString("CardStatusactive", resourceCulture);
            }
        }
        
        internal static string Hello {
            get {
                return ResourceManager.GetString("Hello", resourceCulture);
            }
        }
        
        internal static string Welcome_Back {
            get {
                return ResourceManager.GetString("Welcome_Back", resourceCulture);
            }
        }
        
        internal static string NoClaimsAvailable {
            get {
                return ResourceManager.GetString("NoClaimsAvailable", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        internal static string Dollar_symbol {
            get {
                return ResourceManager.GetString("Dollar_symbol", resourceCulture);
            }
        }
        
        internal static string No_Result_Available {
            get {
                return ResourceManager.GetString("No_Result_Available", resourceCulture);
            }
        }
        
        internal static string Card_Status_Lbl {
            get {
                return ResourceManager.GetString("Card_Status_Lbl", resourceCulture);
            }
        }
        
        internal static string Card_Status {
            get {
                return ResourceManager.GetString("Card_Status", resourceCulture);
            }
        }
        
        internal static string Last_Day_SubmitClaim {
            get {
                return ResourceManager.GetString("Last_Day_SubmitClaim", resourceCulture);
            }
        }
        
        internal static string Last_Day_Submit_Claim {
            get {
                return ResourceManager.GetString("Last_Day_Submit_Claim", resourceCulture);
            }
        }
        
        internal static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        internal static string Submit_a_claim {
            get {
                return ResourceManager.GetString("Submit a claim", resourceCulture);
            }
        }
        
        internal static string Transactions {
            get {
                return ResourceManager.GetString("Transactions", resourceCulture);
            }
        }
        
        internal static string Messages {
            get {
                return ResourceManager.GetString("Messages", resourceCulture);
            }
        }
        
        internal static string LogOut {
            get {
                return ResourceManager.GetString("LogOut", resourceCulture);
            }
        }
        
        internal static string Company {
            get {
                return ResourceManager.GetString("Company", resourceCulture);
            }
        }
        
        internal static string Change_Company {
            get {
                return ResourceManager.GetString("Change_Company", resourceCulture);
            }
        }
        
        internal static string HSA {
            get {
                return ResourceManager.GetString("HSA", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string Statements {
            get {
                return ResourceManager.GetString("Statements", resourceCulture);
            }
        }
        
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        internal static string No_Transaction_Available {
            get {
                return ResourceManager.GetString("No_Transaction_Available", resourceCulture);
            }
        }
        
        internal static string Transaction_Id {
            get {
                return ResourceManager.GetString("Transaction_Id", resourceCulture);
            }
        }
        
        internal static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        internal static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        internal static string Alert {
            get {
                return ResourceManager.GetString("Alert", resourceCulture);
            }
        }
        
        internal static string No_Network_Connection {
            get {
                return ResourceManager.GetString("No_Network_Connection", resourceCulture);
            }
        }
        
        internal static string Contact_Us {
            get {
                return ResourceManager.GetString("Contact_Us", resourceCulture);
            }
        }
        
        internal static string Contact_Us_MSG {
            get {
                return ResourceManager.GetString("Contact_Us_MSG", resourceCulture);
            }
        }
        
        internal static string Subject {
            get {
                return ResourceManager.GetString("Subject", resourceCulture);
            }
        }
        
        internal static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        internal static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }
        
        internal static string View_More_Transaction {
            get {
                return ResourceManager.GetString("View_More_Transaction", resourceCulture);
            }
        }
        
        internal static string Online_Account {
            get {
                return ResourceManager.GetString("Online_Account", resourceCulture);
            }
        }
        
        internal static string Cancel_btn {
            get {
                return ResourceManager.GetString("Cancel_btn", resourceCulture);
            }
        }
        
        internal static string Transactions_empty {
            get {
                return ResourceManager.GetString("Transactions_empty", resourceCulture);
            }
        }
        
        internal static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        internal static string Trans_Account {
            get {
                return ResourceManager.GetString("Trans_Account", resourceCulture);
            }
        }
        
        internal static string Account {
            get {
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }
        
        internal static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        internal static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        internal static string Transaction_Details {
            get {
                return ResourceManager.GetString("Transaction_Details", resourceCulture);
            }
        }
        
        internal static string Payment_Date {
            get {
                return ResourceManager.GetString("Payment_Date", resourceCulture);
            }
        }
        
        internal static string Payment_Amount {
            get {
                return ResourceManager.GetString("Payment_Amount", resourceCulture);
            }
        }
        
        internal static string Payment_Type {
            get {
                return ResourceManager.GetString("Payment_Type", resourceCulture);
            }
        }
        
        internal static string Payment_ID {
            get {
                return ResourceManager.GetString("Payment_ID", resourceCulture);
            }
        }
        
        internal static string Paid_to {
            get {
                return ResourceManager.GetString("Paid_to", resourceCulture);
            }
        }
        
        internal static string Payment {
            get {
                return ResourceManager.GetString("Payment", resourceCulture);
            }
        }
        
        internal static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        
        internal static string Claim_Line_Id {
            get {
                return ResourceManager.GetString("Claim_Line_Id", resourceCulture);
            }
        }
        
        internal static string Switch_Employer {
            get {
                return ResourceManager.GetString("Switch_Employer", resourceCulture);
            }
        }
        
        internal static string Terms_Of_Use {
            get {
                return ResourceManager.GetString("Terms_Of_Use", resourceCulture);
            }
        }
        
        internal static string Privacy_Statement {
            get {
                return ResourceManager.GetString("Privacy_Statement", resourceCulture);
            }
        }
        
        internal static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        internal static string First_Name {
            get {
                return ResourceManager.GetString("First Name", resourceCulture);
            }
        }
        
        internal static string Last_Name {
            get {
                return ResourceManager.GetString("Last Name", resourceCulture);
            }
        }
        
        internal static string Suffix {
            get {
                return ResourceManager.GetString("Suffix", resourceCulture);
            }
        }
        
        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        internal static string Mobile_Phone {
            get {
                return ResourceManager.GetString("Mobile Phone", resourceCulture);
            }
        }
        
        internal static string Home_Phone {
            get {
                return ResourceManager.GetString("Home Phone", resourceCulture);
            }
        }
        
        internal static string Work_Phone {
            get {
                return ResourceManager.GetString("Work Phone", resourceCulture);
            }
        }
        
        internal static string Address_1 {
            get {
                return ResourceManager.GetString("Address 1", resourceCulture);
            }
        }
        
        internal static string Address_2 {
            get {
                return ResourceManager.GetString("Address 2", resourceCulture);
            }
        }
        
        internal static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        internal static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        internal static string Zip_Code {
            get {
                return ResourceManager.GetString("Zip Code", resourceCulture);
            }
        }
        
        internal static string Plan {
            get {
                return ResourceManager.GetString("Plan", resourceCulture);
            }
        }
        
        internal static string App_Version {
            get {
                return ResourceManager.GetString("App_Version", resourceCulture);
            }
        }
        
        internal static string Receive_Push_Notify {
            get {
                return ResourceManager.GetString("Receive_Push_Notify", resourceCulture);
            }
        }
        
        internal static string Biometric_Login {
            get {
                return ResourceManager.GetString("Biometric_Login", resourceCulture);
            }
        }
        
        internal static string My_profile {
            get {
                return ResourceManager.GetString("My_profile", resourceCulture);
            }
        }
        
        internal static string View_HSA {
            get {
                return ResourceManager.GetString("View_HSA", resourceCulture);
            }
        }
        
        internal static string Using_My_Account {
            get {
                return ResourceManager.GetString("Using_My_Account", resourceCulture);
            }
        }
        
        internal static string Provide_App_Feedback {
            get {
                return ResourceManager.GetString("Provide_App_Feedback", resourceCulture);
            }
        }
        
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        internal static string Transaction_List {
            get {
                return ResourceManager.GetString("Transaction_List", resourceCulture);
            }
        }
        
        internal static string Date_Compare_Msg {
            get {
                return ResourceManager.GetString("Date_Compare_Msg", resourceCulture);
            }
        }
        
        internal static string Apply_Filter {
            get {
                return ResourceManager.GetString("Apply_Filter", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string Clear_All {
            get {
                return ResourceManager.GetString("Clear_All", resourceCulture);
            }
        }
        
        internal static string No_More_Transaction_Msg {
            get {
                return ResourceManager.GetString("No_More_Transaction_Msg", resourceCulture);
            }
        }
        
        internal static string Search_Messages {
            get {
                return ResourceManager.GetString("Search_Messages", resourceCulture);
            }
        }
        
        internal static string Claim {
            get {
                return ResourceManager.GetString("Claim", resourceCulture);
            }
        }
        
        internal static string Claim_Form_ID {
            get {
                return ResourceManager.GetString("Claim_Form_ID", resourceCulture);
            }
        }
        
        internal static string Start_Date {
            get {
                return ResourceManager.GetString("Start_Date", resourceCulture);
            }
        }
        
        internal static string End_Date {
            get {
                return ResourceManager.GetString("End_Date", resourceCulture);
            }
        }
        
        internal static string Amount_Requested {
            get {
                return ResourceManager.GetString("Amount_Requested", resourceCulture);
            }
        }
        
        internal static string Amount_Approved {
            get {
                return ResourceManager.GetString("Amount_Approved", resourceCulture);
            }
        }
        
        internal static string Claim_For {
            get {
                return ResourceManager.GetString("Claim_For", resourceCulture);
            }
        }
        
        internal static string Provider {
            get {
                return ResourceManager.GetString("Provider", resourceCulture);
            }
        }
        
        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        internal static string Claim_LineID {
            get {
                return ResourceManager.GetString("Claim_LineID", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string Deposit_Date {
            get {
                return ResourceManager.GetString("Deposit_Date", resourceCulture);
            }
        }
        
        internal static string Benefits_Card {
            get {
                return ResourceManager.GetString("Benefits_Card", resourceCulture);
            }
        }
        
        internal static string Amount_Paid {
            get {
                return ResourceManager.GetString("Amount_Paid", resourceCulture);
            }
        }
        
        internal static string Investment_Balance {
            get {
                return ResourceManager.GetString("Investment_Balance", resourceCulture);
            }
        }
        
        internal static string Submit_Documentation {
            get {
                return ResourceManager.GetString("Submit_Documentation", resourceCulture);
            }
        }
        
        internal static string How_to_Repay {
            get {
                return ResourceManager.GetString("How_to_Repay", resourceCulture);
            }
        }
        
        internal static string Choose_your_account {
            get {
                return ResourceManager.GetString("Choose_your_account", resourceCulture);
            }
        }
        
        internal static string Using_FSA {
            get {
                return ResourceManager.GetString("Using_FSA", resourceCulture);
            }
        }
        
        internal static string Using_Commuter_Account {
            get {
                return ResourceManager.GetString("Using_Commuter_Account", resourceCulture);
            }
        }
        
        internal static string Using_HRA {
            get {
                return ResourceManager.GetString("Using_HRA", resourceCulture);
            }
        }
        
        internal static string Using_HSA {
            get {
                return ResourceManager.GetString("Using_HSA", resourceCulture);
            }
        }
        
        internal static string Open_in_Browser {
            get {
                return ResourceManager.GetString("Open_in_Browser", resourceCulture);
            }
        }
        
        internal static string Account_Details {
            get {
                return ResourceManager.GetString("Account_Details", resourceCulture);
            }
        }
        
        internal static string View_Statements {
            get {
                return ResourceManager.GetString("View_Statements", resourceCulture);
            }
        }
        
        internal static string Available_Balance {
            get {
                return ResourceManager.GetString("Available_Balance", resourceCulture);
            }
        }
        
        internal static string Remaining_Balance {
            get {
                return ResourceManager.GetString("Remaining_Balance", resourceCulture);
            }
        }
        
        internal static string Annual_Contribution {
            get {
                return ResourceManager.GetString("Annual_Contribution", resourceCulture);
            }
        }
        
        internal static string Benefit_Available {
            get {
                return ResourceManager.GetString("Benefit_Available", resourceCulture);
            }
        }
        
        internal static string Employer_Contribution {
            get {
                return ResourceManager.GetString("Employer_Contribution", resourceCulture);
            }
        }
        
        internal static string Next_Employer_Contribution {
            get {
                return ResourceManager.GetString("Next_Employer_Contribution", resourceCulture);
            }
        }
        
        internal static string Rollover_Amount {
            get {
                return ResourceManager.GetString("Rollover_Amount", resourceCulture);
            }
        }
        
        internal static string Pending_Payment {
            get {
                return ResourceManager.GetString("Pending_Payment", resourceCulture);
            }
        }
        
        internal static string Deposits_Date {
            get {
                return ResourceManager.GetString("Deposits_Date", resourceCulture);
            }
        }
        
        internal static string LastDay_TO_submitClaims {
            get {
                return ResourceManager.GetString("LastDay_TO_submitClaims", resourceCulture);
            }
        }
        
        internal static string No_Message_Available {
            get {
                return ResourceManager.GetString("No_Message_Available", resourceCulture);
            }
        }
        
        internal static string No_More_Messages_Msg {
            get {
                return ResourceManager.GetString("No_More_Messages_Msg", resourceCulture);
            }
        }
        
        internal static string Logging_In {
            get {
                return ResourceManager.GetString("Logging_In", resourceCulture);
            }
        }
        
        internal static string Logging_Out {
            get {
                return ResourceManager.GetString("Logging_Out", resourceCulture);
            }
        }
        
        internal static string Message_Details {
            get {
                return ResourceManager.GetString("Message_Details", resourceCulture);
            }
        }
        
        internal static string Pending_Reimbursements {
            get {
                return ResourceManager.GetString("Pending_Reimbursements", resourceCulture);
            }
        }
        
        internal static string Annual_Benefit {
            get {
                return ResourceManager.GetString("Annual_Benefit", resourceCulture);
            }
        }
        
        internal static string Account_Number {
            get {
                return ResourceManager.GetString("Account_Number", resourceCulture);
            }
        }
        
        internal static string Post_Tax_Balance {
            get {
                return ResourceManager.GetString("Post_Tax_Balance", resourceCulture);
            }
        }
        
        internal static string Pre_Tax_Balance {
            get {
                return ResourceManager.GetString("Pre_Tax_Balance", resourceCulture);
            }
        }
        
        internal static string Next_Pre_Tax_Contribution {
            get {
                return ResourceManager.GetString("Next_Pre_Tax_Contribution", resourceCulture);
            }
        }
        
        internal static string Next_Post_Tax_Contribution {
            get {
                return ResourceManager.GetString("Next_Post_Tax_Contribution", resourceCulture);
            }
        }
        
        internal static string Total_Contribution {
            get {
                return ResourceManager.GetString("Total_Contribution", resourceCulture);
            }
        }
        
        internal static string Recurring_Contribution {
            get {
                return ResourceManager.GetString("Recurring_Contribution", resourceCulture);
            }
        }
        
        internal static string Monthly_PreContribution {
            get {
                return ResourceManager.GetString("Monthly_PreContribution", resourceCulture);
            }
        }
        
        internal static string Employer_Deposits {
            get {
                return ResourceManager.GetString("Employer_Deposits", resourceCulture);
            }
        }
        
        internal static string Your_Deposits {
            get {
                return ResourceManager.GetString("Your_Deposits", resourceCulture);
            }
        }
        
        internal static string Spent_Amount {
            get {
                return ResourceManager.GetString("Spent_Amount", resourceCulture);
            }
        }
        
        internal static string Total_Deposits {
            get {
                return ResourceManager.GetString("Total_Deposits", resourceCulture);
            }
        }
        
        internal static string Interest_Earned {
            get {
                return ResourceManager.GetString("Interest_Earned", resourceCulture);
            }
        }
        
        internal static string Tax_Reportable_Deposits {
            get {
                return ResourceManager.GetString("Tax_Reportable_Deposits", resourceCulture);
            }
        }
        
        internal static string Rollover_Deposits {
            get {
                return ResourceManager.GetString("Rollover_Deposits", resourceCulture);
            }
        }
        
        internal static string Your_Deposits_Answer {
            get {
                return ResourceManager.GetString("Your_Deposits_Answer", resourceCulture);
            }
        }
        
        internal static string Employer_Deposits_Answer {
            get {
                return ResourceManager.GetString("Employer_Deposits_Answer", resourceCulture);
            }
        }
        
        internal static string Total_Deposits_Answer {
            get {
                return ResourceManager.GetString("Total_Deposits_Answer", resourceCulture);
            }
        }
        
        internal static string Tax_Reportable_Deposits_Answer {
            get {
                return ResourceManager.GetString("Tax_Reportable_Deposits_Answer", resourceCulture);
            }
        }
        
        internal static string Rollover_Deposits_Answer {
            get {
                return ResourceManager.GetString("Rollover_Deposits_Answer", resourceCulture);
            }
        }
        
        internal static string Interest_Earned_Answer {
            get {
                return ResourceManager.GetString("Interest_Earned_Answer", resourceCulture);
            }
        }
        
        internal static string Spent_Amount_Answer {
            get {
                return ResourceManager.GetString("Spent_Amount_Answer", resourceCulture);
            }
        }
        
        internal static string Date_Validation_Msg {
            get {
                return ResourceManager.GetString("Date_Validation_Msg", resourceCulture);
            }
        }
        
        internal static string Expense_Type {
            get {
                return ResourceManager.GetString("Expense_Type", resourceCulture);
            }
        }
        
        internal static string Attachment {
            get {
                return ResourceManager.GetString("Attachment", resourceCulture);
            }
        }
        
        internal static string Required_Fields {
            get {
                return ResourceManager.GetString("Required_Fields", resourceCulture);
            }
        }
        
        internal static string Profile_Edit_Msg {
            get {
                return ResourceManager.GetString("Profile_Edit_Msg", resourceCulture);
            }
        }
        
        internal static string Profile_Login_Msg {
            get {
                return ResourceManager.GetString("Profile_Login_Msg", resourceCulture);
            }
        }
        
        internal static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        internal static string Confirmation_msg {
            get {
                return ResourceManager.GetString("Confirmation_msg", resourceCulture);
            }
        }
        
        internal static string Submit_Terms_Condition {
            get {
                return ResourceManager.GetString("Submit_Terms_Condition", resourceCulture);
            }
        }
        
        internal static string Terms_Conditions {
            get {
                return ResourceManager.GetString("Terms_Conditions", resourceCulture);
            }
        }
        
        internal static string I_Accept_the {
            get {
                return ResourceManager.GetString("I_Accept_the", resourceCulture);
            }
        }
        
        internal static string Review_Your_Claim_Details {
            get {
                return ResourceManager.GetString("Review_Your_Claim_Details", resourceCulture);
            }
        }
        
        internal static string Submit_claim_green_msg {
            get {
                return ResourceManager.GetString("Submit_claim_green_msg", resourceCulture);
            }
        }
        
        internal static string Submit_claim_red_msg {
            get {
                return ResourceManager.GetString("Submit_claim_red_msg", resourceCulture);
            }
        }
        
        internal static string Submit_claim_accept_msg {
            get {
                return ResourceManager.GetString("Submit_claim_accept_msg", resourceCulture);
            }
        }
        
        internal static string Payment_Order {
            get {
                return ResourceManager.GetString("Payment_Order", resourceCulture);
            }
        }
        
        internal static string Medical_Mileage_Rates {
            get {
                return ResourceManager.GetString("Medical_Mileage_Rates", resourceCulture);
            }
        }
        
        internal static string Medical_Mileage_Msg {
            get {
                return ResourceManager.GetString("Medical_Mileage_Msg", resourceCulture);
            }
        }
        
        internal static string Login_Security {
            get {
                return ResourceManager.GetString("Login_Security", resourceCulture);
            }
        }
        
        internal static string Attachments {
            get {
                return ResourceManager.GetString("Attachments", resourceCulture);
            }
        }
        
        internal static string Submit_Document_Msg {
            get {
                return ResourceManager.GetString("Submit_Document_Msg", resourceCulture);
            }
        }
        
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        internal static string Documentation_Required_Amount {
            get {
                return ResourceManager.GetString("Documentation_Required_Amount", resourceCulture);
            }
        }
        
        internal static string Repaid_Amount {
            get {
                return ResourceManager.GetString("Repaid_Amount", resourceCulture);
            }
        }
        
        internal static string Repayment_Amount {
            get {
                return ResourceManager.GetString("Repayment_Amount", resourceCulture);
            }
        }
        
        internal static string Attachment_Chk_Msg {
            get {
                return ResourceManager.GetString("Attachment_Chk_Msg", resourceCulture);
            }
        }
        
        internal static string Review_Your_Documentation {
            get {
                return ResourceManager.GetString("Review_Your_Documentation", resourceCulture);
            }
        }
        
        internal static string Submit_Document_Confirm_Title {
            get {
                return ResourceManager.GetString("Submit_Document_Confirm_Title", resourceCulture);
            }
        }
        
        internal static string Submit_Document_Confirm_Msg {
            get {
                return ResourceManager.GetString("Submit_Document_Confirm_Msg", resourceCulture);
            }
        }
        
        internal static string Enter_your_questions_message {
            get {
                return ResourceManager.GetString("Enter_your_questions_message", resourceCulture);
            }
        }
        
        internal static string Initializing {
            get {
                return ResourceManager.GetString("Initializing", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string Something_Went_Wrong {
            get {
                return ResourceManager.GetString("Something_Went_Wrong", resourceCulture);
            }
        }
        
        internal static string Your_message_hasbeen_sent {
            get {
                return ResourceManager.GetString("Your_message_hasbeen_sent", resourceCulture);
            }
        }
        
        internal static string Confirmation_MSG2 {
            get {
                return ResourceManager.GetString("Confirmation_MSG2", resourceCulture);
            }
        }
        
        internal static string Topic {
            get {
                return ResourceManager.GetString("Topic", resourceCulture);
            }
        }
        
        internal static string No_Active_Accounts {
            get {
                return ResourceManager.GetString("No_Active_Accounts", resourceCulture);
            }
        }
        
        internal static string Please_select_Account_type {
            get {
                return ResourceManager.GetString("Please_select_Account_type", resourceCulture);
            }
        }
        
        internal static string Add_Attachment {
            get {
                return ResourceManager.GetString("Add_Attachment", resourceCulture);
            }
        }
        
        internal static string Access_Required {
            get {
                return ResourceManager.GetString("Access_Required", resourceCulture);
            }
        }
        
        internal static string Please_Provide_The_Permission {
            get {
                return ResourceManager.GetString("Please_Provide_The_Permission", resourceCulture);
            }
        }
        
        internal static string Feedback_msg {
            get {
                return ResourceManager.GetString("Feedback_msg", resourceCulture);
            }
        }
        
        internal static string Feedback_placeholder_msg {
            get {
                return ResourceManager.GetString("Feedback_placeholder_msg", resourceCulture);
            }
        }
        
        internal static string Feedback_success_msg {
            get {
                return ResourceManager.GetString("Feedback_success_msg", resourceCulture);
            }
        }
        
        internal static string Feedback_success_msg2 {
            get {
                return ResourceManager.GetString("Feedback_success_msg2", resourceCulture);
            }
        }
        
        internal static string No_Attachment_available {
            get {
                return ResourceManager.GetString("No_Attachment_available", resourceCulture);
            }
        }
        
        internal static string This_field_required {
            get {
                return ResourceManager.GetString("This_field_required", resourceCulture);
            }
        }
        
        internal static string Document_upload_success {
            get {
                return ResourceManager.GetString("Document_upload_success", resourceCulture);
            }
        }
        
        internal static string Document_upload_failed_bigsize {
            get {
                return ResourceManager.GetString("Document_upload_failed_bigsize", resourceCulture);
            }
        }
        
        internal static string Document_upload_failed {
            get {
                return ResourceManager.GetString("Document_upload_failed", resourceCulture);
            }
        }
        
        internal static string Accept_Terms_Conditions {
            get {
                return ResourceManager.GetString("Accept_Terms_Conditions", resourceCulture);
            }
        }
        
        internal static string Document_not_uploaded_warning {
            get {
                return ResourceManager.GetString("Document_not_uploaded_warning", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string Touch_Title {
            get {
                return ResourceManager.GetString("Touch_Title", resourceCulture);
            }
        }
        
        internal static string Current_Year_Header_Language {
            get {
                return ResourceManager.GetString("Current_Year_Header_Language", resourceCulture);
            }
        }
        
        internal static string Touch_Msg {
            get {
                return ResourceManager.GetString("Touch_Msg", resourceCulture);
            }
        }
        
        internal static string Face_Title {
            get {
                return ResourceManager.GetString("Face_Title", resourceCulture);
            }
        }
        
        internal static string Face_Msg {
            get {
                return ResourceManager.GetString("Face_Msg", resourceCulture);
            }
        }
        
        internal static string Register_Your_Account {
            get {
                return ResourceManager.GetString("Register_Your_Account", resourceCulture);
            }
        }

        internal static string Characters_Remaining {
            get {
                return ResourceManager.GetString("Characters_Remaining", resourceCulture);
            }
        }
        
        internal static string Authentication {
            get {
                return ResourceManager.GetString("Authentication", resourceCulture);
            }
        }
        
        internal static string Authenticate_Access {
            get {
                return ResourceManager.GetString("Authenticate_Access", resourceCulture);
            }
        }
        
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        internal static string Not_User_Yet {
            get {
                return ResourceManager.GetString("Not_User_Yet", resourceCulture);
            }
        }
        
        internal static string To_Turn_Off {
            get {
                return ResourceManager.GetString("To_Turn_Off", resourceCulture);
            }
        }
        
        internal static string To_Turn_On {
            get {
                return ResourceManager.GetString("To_Turn_On", resourceCulture);
            }
        }
        
        internal static string App_Notifications_Off {
            get {
                return ResourceManager.GetString("App_Notifications_Off", resourceCulture);
            }
        }
        
        internal static string App_Notifications_On {
            get {
                return ResourceManager.GetString("App_Notifications_On", resourceCulture);
            }
        }
        
        internal static string Configure_Device_Settings {
            get {
                return ResourceManager.GetString("Configure_Device_Settings", resourceCulture);
            }
        }
        
        internal static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
        
        internal static string Electronic_Debit_From_Account {
            get {
                return ResourceManager.GetString("Electronic_Debit_From_Account", resourceCulture);
            }
        }
        
        internal static string Mail_a_check {
            get {
                return ResourceManager.GetString("Mail_a_check", resourceCulture);
            }
        }
        
        internal static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        internal static string UncoveredMedicalCareDescription {
            get {
                return ResourceManager.GetString("UncoveredMedicalCareDescription", resourceCulture);
            }
        }
        
        internal static string Logging_out_previous_session {
            get {
                return ResourceManager.GetString("Logging_out_previous_session", resourceCulture);
            }
        }
        
        internal static string Please_enter_valid_amount {
            get {
                return ResourceManager.GetString("Please_enter_valid_amount", resourceCulture);
            }
        }
        
        internal static string Amount_validation {
            get {
                return ResourceManager.GetString("Amount_validation", resourceCulture);
            }
        }
        
        internal static string Invalid_expense_date {
            get {
                return ResourceManager.GetString("Invalid_expense_date", resourceCulture);
            }
        }
        
        internal static string Invalid_date_message {
            get {
                return ResourceManager.GetString("Invalid_date_message", resourceCulture);
            }
        }
        
        internal static string Provider_validation {
            get {
                return ResourceManager.GetString("Provider_validation", resourceCulture);
            }
        }
        
        internal static string Payment_validation {
            get {
                return ResourceManager.GetString("Payment_validation", resourceCulture);
            }
        }
        
        internal static string Expense_validation {
            get {
                return ResourceManager.GetString("Expense_validation", resourceCulture);
            }
        }
    }
}
