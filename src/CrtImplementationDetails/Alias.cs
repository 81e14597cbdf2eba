// The module's start-up code names CrtImplementationDetails by the short name d.
global using d = CrtImplementationDetails;
