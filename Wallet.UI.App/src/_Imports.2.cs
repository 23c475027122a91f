global using Microsoft.AspNetCore.Components.Sections;
