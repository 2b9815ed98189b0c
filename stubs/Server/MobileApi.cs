// Stand-in for the SyvoLio mobile API (mobile-api.example/api): every endpoint RestService calls, answering for the
// employee id in the path from seed.json in the JSON shapes of SyvoLio.Models; what is posted is kept in memory.
using System.Globalization;
using System.Text.Json.Nodes;

namespace SyvoLio.Server
{
    public class MobileApi
    {
        static readonly string[] FsaPlans = { "HCFSA", "LHCFSA", "DCFSA", "IND" };
        static readonly string[] HraPlans = { "HRA", "Perpetual", "PEB" };
        static readonly JsonNodeOptions CaseInsensitive = new() { PropertyNameCaseInsensitive = true };

        readonly JsonObject seed;
        readonly JsonObject employees;
        readonly object gate = new();
        int lastId = 1000;

        // What was posted, readable through GET /stub/state.
        readonly JsonArray uploads = new(), claims = new(), documentation = new(), contactUs = new(), feedback = new(), deviceRegistrations = new();

        public MobileApi(JsonObject seed)
        {
            this.seed = seed;
            employees = seed["employees"].AsObject();
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/api/Screens/HomeScreen/{employeeId}", (HttpContext c, string employeeId) => Answer(c, employeeId, (user, e) =>
            {
                var plans = Plans(e);
                var types = plans.Select(x => (string)x["planType"]).ToList();
                return new JsonObject
                {
                    ["person"] = new JsonObject { ["firstName"] = (string)user["profile"]["firstName"] },
                    ["employers"] = new JsonArray(user["employeeIds"].AsArray().Select(id => (JsonNode)new JsonObject
                    {
                        ["employerName"] = (string)employees[(string)id]["employerName"], ["employeeId"] = (string)id
                    }).ToArray()),
                    ["plans"] = new JsonArray(plans.ToArray()),
                    ["transactionsBadgeCount"] = e["transactions"].AsArray().Count(x => (string)x["status"] == "Action Required"),
                    ["messagesBadgeCount"] = e["messages"].AsArray().Count(x => (bool)x["isNew"]),
                    ["showHsaStatements"] = types.Contains("HSA"),
                    ["usingMyAccount"] = new JsonObject
                    {
                        ["showFsa"] = types.Intersect(FsaPlans).Any(), ["showCommuteEase"] = types.Intersect(new[] { "Transit", "Parking" }).Any(),
                        ["showHra"] = types.Intersect(HraPlans).Any(), ["showHsa"] = types.Contains("HSA")
                    }
                };
            }));
            app.MapGet("/api/Screens/TransactionsScreen/{employeeId}", (HttpContext c, string employeeId) => Answer(c, employeeId, (user, e) =>
            {
                var transactions = e["transactions"].AsArray().OrderByDescending(x => Date(x["processedDate"])).Select(x => x.DeepClone()).ToList();
                var dates = transactions.Select(x => Date(x["processedDate"])).ToList();
                return new JsonObject
                {
                    ["transactions"] = new JsonArray(transactions.ToArray()),
                    ["filterMetadata"] = new JsonObject
                    {
                        ["from"] = dates.Count > 0 ? Text(dates.Min()) : null,
                        ["to"] = dates.Count > 0 ? Text(dates.Max()) : null,
                        ["planName"] = new JsonArray(transactions.GroupBy(x => (string)x["filterValue"]).Select(g => (JsonNode)new JsonObject
                        {
                            ["displayName"] = (string)g.First()["planName"], ["value"] = g.Key
                        }).ToArray()),
                        ["type"] = Distinct(transactions, "transactionType"),
                        ["status"] = Distinct(transactions, "status")
                    }
                };
            }));
            app.MapGet("/api/Screens/MessagesScreen/{employeeId}", (HttpContext c, string employeeId) =>
                Answer(c, employeeId, (user, e) => new JsonArray(e["messages"].AsArray().OrderByDescending(x => Date(x["dateSent"])).Select(x => x.DeepClone()).ToArray())));
            app.MapGet("/api/Screens/MessagesScreen/{employeeId}/messages/{messageId}", (HttpContext c, string employeeId, string messageId) => Answer(c, employeeId, (user, e) =>
            {
                var message = e["messages"].AsArray().FirstOrDefault(x => (string)x["messageId"] == messageId);
                return message == null ? null : new JsonObject
                {
                    ["messageId"] = messageId, ["subject"] = (string)message["subject"], ["messageBody"] = (string)message["messageBody"], ["dateSent"] = message["dateSent"].DeepClone()
                };
            }));
            app.MapGet("/api/Screens/MyProfileScreen/{employeeId}", (HttpContext c, string employeeId) => Answer(c, employeeId, (user, e) => user["profile"].DeepClone()));
            app.MapGet("/api/Screens/SubmitClaimScreen/{employeeId}", (HttpContext c, string employeeId) => Answer(c, employeeId, (user, e) => new JsonObject
            {
                ["hasBenefitsCard"] = Plans(e).Any(x => !string.IsNullOrEmpty((string)x["cardStatus"])),
                ["planTypes"] = new JsonArray(e["plans"].AsArray().Where(x => (bool)x["canSubmitClaims"] && x["coverage"] != null).Select(CoverageOf).ToArray()),
                ["providers"] = seed["providers"].DeepClone(),
                ["dependents"] = user["dependents"].DeepClone()
            }));
            app.MapGet("/api/Claims/CheckCoverage/{employeeId}", (HttpContext c, string employeeId, string coverageId, string startDate, string endDate) => Answer(c, employeeId, (user, e) =>
            {
                if (!TryDate(startDate, out var start) || !TryDate(endDate, out var end))
                    return Result("The dates of service are not valid.");
                var plan = PlanOfCoverage(e, coverageId);
                return Result(plan == null ? "This plan does not accept claims." : CoverageError(plan, start, end));
            }));
            app.MapPost("/api/Claims/SubmitClaim/{employeeId}", async (HttpContext c, string employeeId) =>
            {
                var request = await Body(c);
                return Answer(c, employeeId, (user, e) => SubmitClaim(employeeId, e, user, request));
            });
            app.MapPost("/api/Claims/UploadDocument/{employeeId}", async (HttpContext c, string employeeId) =>
            {
                var file = await Body(c);
                return Answer(c, employeeId, (user, e) =>
                {
                    var bytes = Convert.FromBase64String((string)file?["FileBytes"] ?? "");
                    if (bytes.Length == 0 || string.IsNullOrEmpty((string)file["FileName"]))
                        return null;
                    var documentId = "DOC-" + ++lastId;
                    uploads.Add(new JsonObject
                    {
                        ["documentId"] = documentId, ["employeeId"] = employeeId, ["fileName"] = (string)file["FileName"],
                        ["fileExtension"] = (string)file["FileExtension"], ["fileMime"] = (string)file["FileMime"], ["size"] = bytes.Length
                    });
                    return JsonValue.Create(documentId);
                });
            });
            app.MapPost("/api/BenefitsCard/SubmitDocumentation/{employeeId}", async (HttpContext c, string employeeId) =>
            {
                var request = await Body(c);
                return Answer(c, employeeId, (user, e) =>
                {
                    var swipe = e["transactions"].AsArray().FirstOrDefault(x => (string)x["rawRequestId"] == (string)request?["swipeId"] && (bool?)x["allowDocumentationToBeSubmitted"] == true);
                    var documentIds = Strings(request?["userDocumentIds"]);
                    if (swipe == null || documentIds.Count == 0 || !documentIds.All(id => IsUpload(employeeId, id)))
                        return null;
                    swipe["status"] = "Pending";
                    swipe["allowDocumentationToBeSubmitted"] = false;
                    documentation.Add(new JsonObject { ["employeeId"] = employeeId, ["swipeId"] = (string)request["swipeId"], ["userDocumentIds"] = request["userDocumentIds"].DeepClone() });
                    return JsonValue.Create("Documentation submitted");
                });
            });
            app.MapPost("/api/PushNotification/RegistrationIdByDeviceToken/{deviceToken}", (HttpContext c, string deviceToken) =>
            {
                lock (gate)
                {
                    var known = deviceRegistrations.FirstOrDefault(x => (string)x["deviceToken"] == deviceToken);
                    return Results.Json((string)known?["registrationId"] ?? "REG-" + ++lastId);
                }
            });
            app.MapPost("/api/PushNotification/CreateOrUpdateRegistration", (Func<HttpContext, Task<IResult>>)(async c =>
            {
                var registration = (await Body(c))?.AsObject();
                var registrationId = (string)registration?["registrationId"];
                if (string.IsNullOrEmpty(registrationId) || string.IsNullOrEmpty((string)registration["deviceToken"]))
                    return Results.BadRequest();
                lock (gate)
                {
                    registration["sub"] = (string)User(c)["sub"];
                    var known = deviceRegistrations.FirstOrDefault(x => (string)x["registrationId"] == registrationId);
                    if (known != null)
                        deviceRegistrations.Remove(known);
                    deviceRegistrations.Add(registration);
                }
                return Results.Json(registrationId);
            }));
            app.MapGet("/api/Messaging/GetContactUsTopics/{employeeId}", (HttpContext c, string employeeId) => Answer(c, employeeId, (user, e) =>
            {
                var types = Plans(e).Select(x => (string)x["planType"]).ToList();
                return new JsonObject { ["topics"] = new JsonArray(seed["topics"].AsArray().Where(t => Strings(t["validPlanTypes"]).Intersect(types).Any()).Select(t => t.DeepClone()).ToArray()) };
            }));
            app.MapPost("/api/Messaging/SubmitContactUsMessage/{employeeId}", async (HttpContext c, string employeeId) =>
            {
                var message = await Body(c);
                return Answer(c, employeeId, (user, e) =>
                {
                    string planType = (string)message?["planType"], topic = (string)message?["topic"];
                    var validTopic = seed["topics"].AsArray().Any(t => (string)t["topicName"] == topic && Strings(t["validPlanTypes"]).Contains(planType));
                    if (!validTopic || !Plans(e).Any(x => (string)x["planType"] == planType) || !IsMessageBody((string)message["messageBody"]))
                        return null;
                    contactUs.Add(new JsonObject { ["employeeId"] = employeeId, ["planType"] = planType, ["topic"] = topic, ["messageBody"] = (string)message["messageBody"], ["sent"] = Text(DateTime.Now) });
                    return JsonValue.Create("Your message has been sent");
                });
            });
            app.MapPost("/api/Messaging/SubmitFeedbackMessage/{employeeId}", async (HttpContext c, string employeeId) =>
            {
                var message = await Body(c);
                return Answer(c, employeeId, (user, e) =>
                {
                    if (!IsMessageBody((string)message?["messageBody"]))
                        return null;
                    feedback.Add(new JsonObject { ["employeeId"] = employeeId, ["messageBody"] = (string)message["messageBody"], ["sent"] = Text(DateTime.Now) });
                    return JsonValue.Create("Thank you for your feedback");
                });
            });
            app.MapGet("/stub/state", () =>
            {
                lock (gate)
                    return Results.Json(new JsonObject
                    {
                        ["uploads"] = uploads.DeepClone(), ["claims"] = claims.DeepClone(), ["documentation"] = documentation.DeepClone(),
                        ["contactUs"] = contactUs.DeepClone(), ["feedback"] = feedback.DeepClone(), ["deviceRegistrations"] = deviceRegistrations.DeepClone()
                    });
            });
        }

        /// <summary>
        /// Files each claim line against its plan as a pending claim transaction, or says what is wrong.
        /// </summary>
        JsonNode SubmitClaim(string employeeId, JsonObject e, JsonObject user, JsonNode request)
        {
            var lines = request?["onlineClaims"]?.AsArray().Select(x => x.AsObject()).ToList();
            if (lines == null || lines.Count == 0)
                return null;
            foreach (var line in lines)
            {
                var plan = PlanOfCoverage(e, (string)line["coverageGroupID"]);
                if (plan == null)
                    return Result("This plan does not accept claims.");
                var error = CoverageError(plan, Date(line["incurStartDate"]), Date(line["incurEndDate"]));
                if (error != null)
                    return Result(error);
                if ((double?)line["amount"] is not > 0)
                    return Result("The amount must be greater than zero.");
            }
            var documentIds = Strings(request["userDocumentIDs"]);
            if (!documentIds.All(id => IsUpload(employeeId, id)))
                return Result("An attached document was not uploaded.");

            foreach (var line in lines)
            {
                var plan = PlanOfCoverage(e, (string)line["coverageGroupID"]);
                var coverage = plan["coverage"];
                var claimFor = (bool?)line["isDependentClaim"] == true
                    ? user["dependents"].AsArray().FirstOrDefault(x => (string)x["id"] == (string)line["dependentID"])
                    : coverage["expenseTypes"]?.AsArray().FirstOrDefault(x => (string)x["id"] == (string)line["fsaExpenseTypeID"]);
                var id = ++lastId;
                e["transactions"].AsArray().Add(new JsonObject
                {
                    ["transactionType"] = "Claim", ["status"] = "Pending", ["planName"] = (string)plan["planName"], ["filterValue"] = (string)plan["planType"],
                    ["processedDate"] = Text(DateTime.Today), ["amount"] = (double)line["amount"], ["amountRequested"] = (double)line["amount"],
                    ["claimFormId"] = "CF-" + id, ["claimLineId"] = "CL-" + id, ["provider"] = (string)line["provider"], ["claimFor"] = (string)claimFor?["name"],
                    ["startDate"] = Text(Date(line["incurStartDate"])), ["endDate"] = Text(Date(line["incurEndDate"]))
                });
                claims.Add(new JsonObject { ["employeeId"] = employeeId, ["claimFormId"] = "CF-" + id, ["claim"] = line.DeepClone(), ["userDocumentIDs"] = request["userDocumentIDs"].DeepClone() });
            }
            return Result(null);
        }

        /// <summary>
        /// Runs an answer for an employee of the signed-in user: 404 for an unknown employee or a null answer for
        /// something asked that is not there, 403 for an employee of another user, 400 for a null answer to a post.
        /// </summary>
        IResult Answer(HttpContext c, string employeeId, Func<JsonObject, JsonObject, JsonNode> answer)
        {
            var user = User(c);
            if (!employees.ContainsKey(employeeId))
                return Results.NotFound();
            if (!Strings(user["employeeIds"]).Contains(employeeId))
                return Results.StatusCode(403);
            JsonNode result;
            lock (gate)
                result = answer(user, employees[employeeId].AsObject());
            if (result == null)
                return HttpMethods.IsGet(c.Request.Method) ? Results.NotFound() : Results.BadRequest();
            return Results.Text(result.ToJsonString(), "application/json");
        }

        static JsonObject User(HttpContext c) => (JsonObject)c.Items["user"];

        static async Task<JsonNode> Body(HttpContext c)
        {
            using var reader = new StreamReader(c.Request.Body);
            var text = await reader.ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, CaseInsensitive);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The employee's plans as the home screen shows them (without the claim options).
        /// </summary>
        static List<JsonObject> Plans(JsonObject e) => e["plans"].AsArray().Select(x =>
        {
            var plan = x.DeepClone().AsObject();
            plan.Remove("coverage");
            return plan;
        }).ToList();

        /// <summary>
        /// A plan's claim options in the shape of Models.PlanType.
        /// </summary>
        static JsonNode CoverageOf(JsonNode plan)
        {
            var coverage = plan["coverage"].DeepClone().AsObject();
            coverage["name"] = (string)plan["planName"];
            return coverage;
        }

        static JsonNode PlanOfCoverage(JsonObject e, string coverageId) =>
            coverageId == null ? null : e["plans"].AsArray().FirstOrDefault(x => (bool)x["canSubmitClaims"] && (string)x["coverage"]?["id"] == coverageId);

        static string CoverageError(JsonNode plan, DateTime start, DateTime end)
        {
            if (end.Date < start.Date)
                return "The end date must not be before the start date.";
            var planStart = plan["startDate"] == null ? DateTime.MinValue : Date(plan["startDate"]);
            var planEnd = plan["endDate"] == null ? DateTime.MaxValue : Date(plan["endDate"]);
            if (start.Date < planStart.Date || end.Date > planEnd.Date)
                return $"The dates of service must be within the plan year ({planStart:MM/dd/yyyy} - {planEnd:MM/dd/yyyy}).";
            return null;
        }

        static JsonObject Result(string error) => new() { ["hasError"] = error != null, ["errorMessage"] = error };

        bool IsUpload(string employeeId, string documentId) =>
            uploads.Any(x => (string)x["documentId"] == documentId && (string)x["employeeId"] == employeeId);

        static bool IsMessageBody(string text) => !string.IsNullOrWhiteSpace(text) && text.Length <= 1000;

        static List<string> Strings(JsonNode list) => list?.AsArray().Select(x => (string)x).ToList() ?? new List<string>();

        static JsonArray Distinct(IEnumerable<JsonNode> items, string name) =>
            new(items.Select(x => (string)x[name]).Where(x => x != null).Distinct().Select(x => (JsonNode)x).ToArray());

        static DateTime Date(JsonNode value) => DateTimeOffset.Parse((string)value, CultureInfo.InvariantCulture).DateTime;

        static bool TryDate(string text, out DateTime date) =>
            DateTime.TryParseExact(text, new[] { "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

        static string Text(DateTime date) => date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }
}
