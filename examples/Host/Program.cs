// Does iikoFront's part for the plugin: a console log, the host's terminal and restaurant.
using System;
using Resto.Front.Api;

// Needs three arguments in this order: terminal name, restaurant name, department code. With
// fewer, indexing throws before anything starts.
var host = new Host(args[0], args[1], args[2]);
// Both must be set before the plugin is constructed, since the plugin reads the host log and
// terminal while it starts.
PluginContext.Log = host;
PluginContext.Operations = host;

// iikoFront constructs the plugin once its own licence check for the module has passed.
var plugin = new Plugin.EntryPoint();
// The plugin keeps running until Enter is pressed.
Console.ReadLine();
plugin.Dispose();

sealed class Host(string terminalName, string restaurantName, string departmentCode)
    : ILog, IOperationService, ITerminal, IRestaurant
{
    public void Info(string message) => Console.WriteLine("INFO  " + message);
    public void Warn(string message) => Console.WriteLine("WARN  " + message);
    public void Error(string message) => Console.WriteLine("ERROR " + message);
    public void Error(string message, Exception exception) => Console.WriteLine($"ERROR {message}{Environment.NewLine}{exception}");
    public ITerminal GetHostTerminal() => this;
    public IRestaurant GetHostRestaurant() => this;
    /// <summary>
    /// A new Id on every run.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    string ITerminal.Name => terminalName;
    string IRestaurant.Name => restaurantName;
    public string DepartmentCode => departmentCode;
}
