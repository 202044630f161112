namespace Microsoft.Graph { }
