Quick_Service
Table-Service
