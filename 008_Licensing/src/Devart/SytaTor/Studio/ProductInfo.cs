// The product information that the product-info classes read from the program's assembly.
[assembly: Devart.Shell.ProductInfo("Database Documenter", CompanyName = "Documenter", ConfigFolderName = "Documenter", ProductYear = "2026")]
