iisreset
