// Context.X is written under "using PriveLio;", and AdManager and BMTool unqualified, in files
// that import neither namespace.
global using Context = PriveLio.Context;
global using AdManager = PriveLio.Context.AdManager;
global using BMTool = PriveLio.Common.BMTool;
